/*
 * Parses one fixed-width line of exactly 117 characters into a PageRecord, using the same scheme
 * as BatchRecord with shifted offsets and two extra integer fields. A static counter shared by
 * every call stamps each record's position in ParseSequence, and ResetParseCount sets it back to
 * zero. Checksum combines the Category and Status slices, and date slices fall back to the Utils
 * start or end defaults passed to Utils.Parse2DateTimeOrDefault.
 */
namespace Reporting
{
    using System;
    using QUATEVIA.API.PP.COMMUN;

    internal class PageRecord
    {
        private static int lineNumber=0;
        public int ParseSequence;
        public object RecordId;
        public object Code;
        public int Level;
        public int Amount;
        public object Category;
        public object Status;
        public int Checksum;
        public object Label;
        public DateTime CreatedOn;
        public DateTime ValidFrom;
        public object Suffix;
        public DateTime ValidTo;
        public object Destination;
        public DateTime OpeningDate;
        public DateTime ClosingDate;
        public DateTime BeginDate;
        public DateTime FinishDate;
        public object Flag;
        public PageRecord(){}

        public static void ResetParseCount()
        {
            lineNumber = 0;
        }

        public static PageRecord Parse(string line)
        {
            // Incremented before the length check, so rejected lines still advance the count and
            // ParseSequence matches the line's position in the input.
            lineNumber++;
            if (line.Length != 117)
                return null;

            int checksum;
            try
            {
                // Each slice is trimmed and zero-padded to four before being combined and
                // converted, so " 12" and "3" become "0012" and "0003"; any conversion failure
                // leaves -1.
                checksum = Convert.ToInt32(string.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0AewAxAH0A"),
                    line.Substring(28, 4).Trim().PadLeft(4, '0'),
                    line.Substring(32, 4).Trim().PadLeft(4, '0')));
            }
            catch
            {
                checksum = -1;
            }

            PageRecord record = new PageRecord();
            record.ParseSequence = lineNumber;
            record.RecordId = line.Substring(0, 9);
            record.Code = line.Substring(9, 9);
            // Level and Amount are unguarded: a blank or non-numeric five-character slice makes
            // Convert.ToInt32 throw, ending the parse with an exception instead of a null.
            record.Level = Convert.ToInt32(line.Substring(18, 5));
            record.Amount = Convert.ToInt32(line.Substring(23, 5));
            record.Category = line.Substring(28, 4);
            record.Status = line.Substring(32, 4);
            record.Checksum = checksum;
            record.Label = line.Substring(36, 20);
            record.CreatedOn = Utils.Parse2DateTimeOrDefault(line.Substring(56, 8), Utils.DATE_DEB_DEFAUT);
            record.ValidFrom = Utils.Parse2DateTimeOrDefault(line.Substring(64, 8), Utils.DATE_DEB_DEFAUT);
            record.Suffix = line.Substring(72, 2);
            record.ValidTo = Utils.Parse2DateTimeOrDefault(line.Substring(74, 8), Utils.DATE_FIN_DEFAUT);

            string destination = line.Substring(82, 2);
            // Same substitution as in BatchRecord: a match with the fixed two-character string
            // becomes Utils.MODSOR_DEST_DEFAUT.
            if (destination != TextDecoder.DecodeBase64Unicode("IAAgAA=="))
                record.Destination = destination;
            else
                record.Destination = Utils.MODSOR_DEST_DEFAUT;

            record.OpeningDate = Utils.Parse2DateTimeOrDefault(line.Substring(84, 8), Utils.DATE_DEB_DEFAUT);
            record.ClosingDate = Utils.Parse2DateTimeOrDefault(line.Substring(92, 8), Utils.DATE_FIN_DEFAUT);
            record.BeginDate = Utils.Parse2DateTimeOrDefault(line.Substring(100, 8), Utils.DATE_DEB_DEFAUT);
            record.FinishDate = Utils.Parse2DateTimeOrDefault(line.Substring(108, 8), Utils.DATE_FIN_DEFAUT);
            // Offset 116 is the last character, matching the exact 117-character length check.
            record.Flag = line.Substring(116, 1);
            return record;
        }
    }
}
