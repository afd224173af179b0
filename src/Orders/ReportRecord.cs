/*
 * Reads one fixed-width RAPSS line into a ReportRecord of join keys and sequence fields, or gives
 * null for a line under 142 characters.
 */
using System;

namespace Orders
{
    // ----------------------------------------------------
    // structure de donnees temporaire d'un record RAPSS OQN
    // ----------------------------------------------------
    class ReportRecord
    {
        // Ra1 (22) : No sejour :
        public int NO_SEQ_ENT;
        public int NO_SEQ_FACT;

        public string	NO_SEQ;

        public string NO_SOUS_SEQ;

        public int	NO_SEQ_SOUSEQ;

        // Ra1 (40) : SEXE				
		public string SEXE;

		public string MPP;

		public string MPA;

		public string IK;

		// Ra4 		 : AVQ
		public string AVQ;

        // Ra1 (145) : DP	
        public string DP;

        static public ReportRecord Parse(string o)
        {
            if (o.Length >= 142)
            {
                int nouniq = -1;
                try
                {
                    // Joins the sequence number at offset 69 and the sub-sequence number at offset
                    // 121 into one key, each trimmed and left-padded with zeros to four digits, so
                    // "0001" and "   1" give "00010001", read as 10001. A blank part pads to
                    // "0000", while a non-numeric part fails the conversion and leaves -1.
                    nouniq       = Convert.ToInt32(string.Format("{0}{1}", o.Substring(69, 4).Trim().PadLeft(4, '0'), o.Substring(121, 4).Trim().PadLeft(4, '0')));
                }
                catch
                {
                    nouniq       = -1;
                }

                // The numbers at offsets 21 and 26 have no fallback, so a non-numeric value there
                // throws. NO_SEQ and NO_SOUS_SEQ keep their four raw characters, untrimmed, next
                // to the combined NO_SEQ_SOUSEQ.
                return new ReportRecord()
                {
                    NO_SEQ_ENT         = Convert.ToInt32(o.Substring(21, 5)),
                    NO_SEQ_FACT  = Convert.ToInt32(o.Substring(26, 5)),
                    NO_SEQ         = o.Substring(69, 4),
                    NO_SOUS_SEQ    = o.Substring(121, 4),
                    NO_SEQ_SOUSEQ       = nouniq,
                    SEXE    = o.Substring(39, 1),
                    MPP        = o.Substring(88, 2),
                    MPA       = o.Substring(90, 2),
                    IK       = o.Substring(102, 3),
                    AVQ        = o.Substring(115, 6),
                    DP      = o.Substring(144, 6)
                };
            }
            return null;
        }
    }
}
