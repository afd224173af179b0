/*
 * Parses a fixed-width line of at least 135 characters into an ExtendedRecord, reading scattered
 * offsets and ignoring any text beyond them. Only NO_SEJ and the combined sequence key become
 * ints; every other field stays a raw string slice.
 */
namespace Records
{
    using System;

    internal class ExtendedRecord
    {
        public int NO_SEJ;
        public object NO_SEQ;
        public object NO_SOUS_SEQ;
        public int NO_SEQ_SOUSEQ;
        public object SEXE;
        public object MPP;
        public object MPA;
        public object IK;
        public object AVQ;
        public object DP;

        public ExtendedRecord() { }

        /// <summary>
        /// Returns null for short lines. Fields are read out of order, and DP sits before
        /// AVQ in the line.
        /// </summary>
        public static ExtendedRecord ParseExtended(string line)
        {
            // The check is a minimum, not an exact length, so longer lines pass; the highest slice
            // read ends at offset 116, below the 135 required.
            if (line.Length < 135)
                return null;

            int checksum;
            try
            {
                // The key is built from the slices at 62 and 112, which are not adjacent here as
                // they are in BatchRecord; the key is -1 if the result does not convert.
                checksum = Convert.ToInt32(string.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0AewAxAH0A"),
                    line.Substring(62, 4).Trim().PadLeft(4, '0'),
                    line.Substring(112, 4).Trim().PadLeft(4, '0')));
            }
            catch
            {
                checksum = -1;
            }

            ExtendedRecord record = new ExtendedRecord();
            // Offset 21, not 20 as in BatchRecord; this conversion is unguarded and throws on a
            // blank or non-numeric slice.
            record.NO_SEJ = Convert.ToInt32(line.Substring(21, 5));
            record.NO_SEQ = line.Substring(62, 4);
            record.NO_SOUS_SEQ = line.Substring(112, 4);
            record.NO_SEQ_SOUSEQ = checksum;
            record.SEXE = line.Substring(32, 1);
            record.MPP = line.Substring(81, 2);
            record.MPA = line.Substring(83, 2);
            record.IK = line.Substring(95, 3);
            record.AVQ = line.Substring(106, 6);
            record.DP = line.Substring(98, 6);
            return record;
        }
    }
}
