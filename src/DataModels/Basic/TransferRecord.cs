/*
 * Holds one transfer entry as plain public fields with no behavior; unset strings stay null and
 * unset dates stay DateTime.MinValue.
 */
namespace DataModels.Basic;

internal class TransferRecord
{
    public string Code;
    public string Description;
    public int Quantity;
    public int Priority;
    public int Status;
    public string Owner;
    public string Notes;
    public System.DateTime CreatedAt;
    public System.DateTime UpdatedAt;
    public string Category;
    public System.DateTime DueDate;
    public string Region;
    public string Reference;
}
