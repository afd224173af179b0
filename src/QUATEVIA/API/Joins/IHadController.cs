/*
 * Contract for a component set up through Finess, Period, Year, IsInitialized and five file-name
 * strings, then run with Process.
 */
namespace QUATEVIA.API.Joins
{
    public interface IHadController
    {
        string Finess { get; set; }
        int Period { get; set; }
        int Year { get; set; }
        bool IsInitialized { get; set; }
        string RapssFile { get; set; }
        string TraFile { get; set; }
        string AnoFile { get; set; }
        string LegFile { get; set; }
        string ResultFile { get; set; }
        void Process();
    }
}
