/*
 * Holds a wider transfer entry as plain public fields, adding a revision, schedule timestamps, a
 * postal address, contact details, weight and carrier to the basic set.
 */
namespace DataModels.Extended;

internal class ExtendedTransferRecord
{
    public string Code;
    public string Description;
    public int Quantity;
    public int Priority;
    /// <summary>
    /// Unlike the basic record, status is kept here as text rather than an integer.
    /// </summary>
    public string Status;
    public string Owner;
    public int Revision;
    public string Label;
    public string Endpoint;
    public System.DateTime CreatedAt;
    public System.DateTime UpdatedAt;
    public string Region;
    public System.DateTime ReceivedAt;
    public string Reference;
    public System.DateTime StartedAt;
    public System.DateTime EndedAt;
    public System.DateTime ScheduledAt;
    public System.DateTime CompletedAt;
    public string Street;
    public string City;
    public string Province;
    public string PostalCode;
    public string Country;
    public string Phone;
    public string Email;
    public int Weight;
    public string Carrier;
}
