namespace Entries
{
    using System;
    using QUATEVIA.API.PP.COMMUN;

    /// <summary>
    /// One fixed-width line of exactly 114 characters, read by position like PageRecord but with
    /// its own offsets.
    /// </summary>
    internal class BatchRecord
    {
        /// <summary>
        /// Counts lines read since the last ResetParseCount, and is kept apart from PageRecord's
        /// counter.
        /// </summary>
        private static int lineNumber = 0;
        public int ParseSequence;
        public object RecordId;
        public int Index;
        public object Group;
        public object Code;
        public int Checksum;
        public object Description;
        public DateTime StartDate;
        public DateTime EndDate;
        public object Suffix;
        public DateTime ValidTo;
        public object Destination;
        public DateTime ExitDate;
        public DateTime ClosingDate;
        public DateTime ReviewDate;
        public DateTime FinishDate;
        public object Flag;
        public BatchRecord() { }

        /// <summary>
        /// Call before each file so numbering restarts at 1.
        /// </summary>
        public static void ResetParseCount()
        {
            lineNumber = 0;
        }

        /// <summary>
        /// Returns null for any length other than 114. A non-numeric Index throws, since only the
        /// key is guarded.
        /// </summary>
        public static BatchRecord ParseLine(string line)
        {
            // Counted before validation, so ParseSequence matches the line's position even when
            // earlier lines were rejected.
            lineNumber++;
            if (line.Length != 114)
                return null;

            int checksum;
            // The key is built from the Group and Code fields at 25 and 29, each zero-padded to 4.
            // If it does not convert, it is set to -1.
            try
            {
                checksum = Convert.ToInt32(string.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0AewAxAH0A"),
                    line.Substring(25, 4).Trim().PadLeft(4, '0'),
                    line.Substring(29, 4).Trim().PadLeft(4, '0')));
            }
            catch
            {
                checksum = -1;
            }

            BatchRecord record = new BatchRecord();
            record.ParseSequence = lineNumber;
            record.RecordId = line.Substring(0, 20);
            record.Index = Convert.ToInt32(line.Substring(20, 5));
            record.Group = line.Substring(25, 4);
            record.Code = line.Substring(29, 4);
            record.Checksum = checksum;
            record.Description = line.Substring(33, 20);
            record.StartDate = Utils.Parse2DateTimeOrDefault(line.Substring(53, 8), Utils.DATE_DEB_DEFAUT);
            record.EndDate = Utils.Parse2DateTimeOrDefault(line.Substring(61, 8), Utils.DATE_DEB_DEFAUT);
            record.Suffix = line.Substring(69, 2);
            record.ValidTo = Utils.Parse2DateTimeOrDefault(line.Substring(71, 8), Utils.DATE_FIN_DEFAUT);

            // A blank two-character destination gets the shared default.
            string destination = line.Substring(79, 2);
            if (destination != TextDecoder.DecodeBase64Unicode("IAAgAA=="))
                record.Destination = destination;
            else
                record.Destination = Utils.MODSOR_DEST_DEFAUT;

            record.ExitDate = Utils.Parse2DateTimeOrDefault(line.Substring(81, 8), Utils.DATE_DEB_DEFAUT);
            record.ClosingDate = Utils.Parse2DateTimeOrDefault(line.Substring(89, 8), Utils.DATE_FIN_DEFAUT);
            record.ReviewDate = Utils.Parse2DateTimeOrDefault(line.Substring(97, 8), Utils.DATE_DEB_DEFAUT);
            record.FinishDate = Utils.Parse2DateTimeOrDefault(line.Substring(105, 8), Utils.DATE_FIN_DEFAUT);
            // The final character, at 113, fixes the required length of 114.
            record.Flag = line.Substring(113, 1);
            return record;
        }
    }
}
