/*
 * Reads one fixed-width anonymisation return line into a SummaryRecord of stay number, patient
 * number, delay and return code, or gives null when the line is not exactly 218 characters.
 */
using System;

namespace Customers
{
    /// <summary>
    /// Anonymisation return line: stay number, patient number, delay and return code, joined to
    /// stays by Total.
    /// </summary>
    class SummaryRecord
    {
        public int NOSEQ_SEJ_ENT;
        public string NOPAT;
        public int DELAI;
        public string CODRET;

        static public SummaryRecord Parse(string o)
        {
            // The delay is read before the length check, so a line shorter than 59 characters
            // still passes through here and falls back to -999.
            int delai = -999;
            try
            {
                delai = Convert.ToInt32(o.Substring(54, 5));
            }
            catch
            {
                delai = -999;
            }

            if (o.Length == 218)
            {
                // The stay number at offset 59 has no fallback, so a non-numeric value there
                // throws instead of giving null.
                return new SummaryRecord()
                {
                    NOSEQ_SEJ_ENT = Convert.ToInt32(o.Substring(59, 5)),
                    NOPAT = o.Substring(37, 17),
                    DELAI = delai,
                    CODRET = o.Substring(30, 7)
                };
            }
            return null;
        }
    }
}
