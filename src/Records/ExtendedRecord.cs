namespace Records
{
    using System;

    /// <summary>
    /// Read from lines of at least 135 characters, so longer lines are accepted and the extra
    /// characters are ignored.
    /// </summary>
    internal class ExtendedRecord
    {
        public int Level;
        public object Code;
        public object Reference;
        public int Checksum;
        public object Flag;
        public object Mode;
        public object Destination;
        public object Category;
        public object Amount;
        public object Quantity;

        public ExtendedRecord() { }

        /// <summary>
        /// Returns null for short lines. Fields are read out of order, and Quantity sits before
        /// Amount in the line.
        /// </summary>
        public static ExtendedRecord ParseExtended(string line)
        {
            if (line.Length < 135)
                return null;

            int checksum;
            try
            {
                checksum = Convert.ToInt32(string.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0AewAxAH0A"),
                    line.Substring(62, 4).Trim().PadLeft(4, '0'),
                    line.Substring(112, 4).Trim().PadLeft(4, '0')));
            }
            catch
            {
                checksum = -1;
            }

            ExtendedRecord record = new ExtendedRecord();
            // Not guarded, so a non-numeric value here throws to the caller.
            record.Level = Convert.ToInt32(line.Substring(21, 5));
            record.Code = line.Substring(62, 4);
            record.Reference = line.Substring(112, 4);
            record.Checksum = checksum;
            record.Flag = line.Substring(32, 1);
            record.Mode = line.Substring(81, 2);
            record.Destination = line.Substring(83, 2);
            record.Category = line.Substring(95, 3);
            record.Amount = line.Substring(106, 6);
            record.Quantity = line.Substring(98, 6);
            return record;
        }
    }
}
