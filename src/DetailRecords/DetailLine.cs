/*
 * Parses one fixed-width detail line into a DetailLine by slicing fields at fixed character
 * offsets, returning null for any line shorter than 142 characters.
 */
using System;

namespace DetailRecords {
    internal class DetailLine {

        public int SequenceNumber;
        public int ItemNumber;
        public string CodeText;
        public string AmountText;
        public int CombinedCode;
        public string Flag;
        public string PeriodMonth;
        public string PeriodDay;
        public string RegionCode;
        public string TimestampText;
        public string ReferenceText;

        public static DetailLine Parse(string line) {
            // The furthest field read ends at offset 123, so every substring below fits within a
            // line this long.
            if (line.Length >= 142) {
                int combinedCode = -1;
                try {
                    // Both four-character fields are trimmed and left-padded with zeros, so "  12"
                    // becomes "0012", then formatted together and converted; any failure leaves
                    // -1.
                    combinedCode = Convert.ToInt32(string.Format(FormatLookup.MbRsnqiDhKjE7LNA7j.ly(40), line.Substring(69, 4).Trim().PadLeft(4, '0'), line.Substring(119, 4).Trim().PadLeft(4, '0')));
                } catch {
                    combinedCode = -1;
                }
                DetailLine item = new DetailLine();
                // These conversions are not guarded, so non-numeric text here throws
                // FormatException out of Parse instead of returning null.
                item.SequenceNumber = Convert.ToInt32(line.Substring(21, 5));
                item.ItemNumber = Convert.ToInt32(line.Substring(26, 5));
                item.CodeText = line.Substring(69, 4);
                item.AmountText = line.Substring(119, 4);
                item.CombinedCode = combinedCode;
                item.Flag = line.Substring(39, 1);
                item.PeriodMonth = line.Substring(88, 2);
                item.PeriodDay = line.Substring(90, 2);
                item.RegionCode = line.Substring(102, 3);
                item.TimestampText = line.Substring(113, 6);
                item.ReferenceText = line.Substring(105, 6);
                return item;
            }
            return null;
        }
    }
}
