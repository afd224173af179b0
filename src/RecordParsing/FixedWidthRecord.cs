/*
 * Splits one 117-character fixed-width line into typed fields. Parse reads each field from a fixed
 * offset, converting numeric columns with Convert.ToInt32 and date columns through
 * Utils.Parse2DateTimeOrDefault with either a start or an end default. A static counter shared by
 * all calls numbers the lines, so ResetCounter should run before each new input for numbering to
 * restart at one. Lines of any other length yield null.
 */
using System;
using System.Runtime.CompilerServices;

using QUATEVIA.API.PP.COMMUN;



namespace RecordParsing
{
    internal class FixedWidthRecord
    {
        /// <summary>
        /// Shared by every caller; incremented for each line passed to Parse, rejected ones
        /// included.
        /// </summary>
        private static int lineCounter;
        public int LineNumber;
        public string FirstCode;
        public string SecondCode;
        public int SequenceStart;
        public int SequenceEnd;
        public string CodeFragmentA;
        public string CodeFragmentB;
        public int CombinedCode;
        public string Label;
        public DateTime OpeningDate;
        public DateTime RevisionDate;
        public string TypeCode;
        public DateTime ClosingDate;
        public string DestinationMode;
        public DateTime StartDate;
        public DateTime EndDate;
        public DateTime PeriodBeginDate;
        public DateTime PeriodEndDate;
        public string StatusFlag;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetCounter()
        {
            lineCounter = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FixedWidthRecord Parse(string line)
        {
            // Counting before the length check keeps LineNumber aligned with the input position:
            // if lines one and two are rejected, the third line still gets LineNumber 3.
            lineCounter++;
            // The last field ends at offset 117, so this exact length keeps every Substring below
            // in range; shorter or longer lines return null.
            if (line.Length == 117)
            {
                var code = -1;
                try
                {
                    // Each four-character fragment is trimmed and zero-padded, so " 12 " becomes
                    // "0012", before both are formatted together and parsed; any failure leaves
                    // the combined code at -1.
                    code = Convert.ToInt32(string.Format(StringTable.XJHoVx4Ek(56), line.Substring(28, 4).Trim().PadLeft(4, '0'), line.Substring(32
                    , 4).Trim().PadLeft(4, '0')));
                }
                catch
                {
                    code = -1;
                }
                var record = new FixedWidthRecord();
                record.LineNumber = lineCounter;
                record.FirstCode = line.Substring(0, 9);
                record.SecondCode = line.Substring(9, 9);
                // Unlike the combined code, a non-numeric sequence field is not caught here, so
                // its exception leaves Parse.
                record.SequenceStart = Convert.ToInt32(line.Substring(18, 5));
                record.SequenceEnd = Convert.ToInt32(line.Substring(23, 5));
                record.CodeFragmentA = line.Substring(28, 4);
                record.CodeFragmentB = line.Substring(32, 4);
                record.CombinedCode = code;
                record.Label = line.Substring(36, 20);
                // Opening, revision, start and period-begin dates take the start default; closing,
                // end and period-end dates take the end default.
                record.OpeningDate = Utils.Parse2DateTimeOrDefault(line.Substring(56, 8), Utils.DATE_DEB_DEFAUT);
                record.RevisionDate = Utils.Parse2DateTimeOrDefault(line.Substring(64, 8), Utils.DATE_DEB_DEFAUT);
                record.TypeCode = line.Substring(72, 2);
                record.ClosingDate = Utils.Parse2DateTimeOrDefault(line.Substring(74, 8), Utils.DATE_FIN_DEFAUT);
                // A two-character mode equal to the table string is replaced by the default
                // destination mode; any other value is kept as read.
                record.DestinationMode = line.Substring(82, 2).Equals(StringTable.XJHoVx4Ek(72)) ? Utils.MODSOR_DEST_DEFAUT : line.Substring(82, 2);
                record.StartDate = Utils.Parse2DateTimeOrDefault(line.Substring(84, 8), Utils.DATE_DEB_DEFAUT);
                record.EndDate = Utils.Parse2DateTimeOrDefault(line.Substring(92, 8), Utils.DATE_FIN_DEFAUT);
                record.PeriodBeginDate = Utils.Parse2DateTimeOrDefault(line.Substring(100, 8), Utils.DATE_DEB_DEFAUT);
                record.PeriodEndDate = Utils.Parse2DateTimeOrDefault(line.Substring(108, 8), Utils.DATE_FIN_DEFAUT);
                record.StatusFlag = line.Substring(116, 1);
                return record;
            }
            return null;
        }
    }
}
