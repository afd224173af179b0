/*
 * Parses one fixed-width line of exactly 114 characters into a BatchRecord by slicing fixed
 * offsets into strings, ints and dates. A static counter shared by every call stamps each record
 * with its position in NO_LIG, and ResetParseCount sets it back to zero so the next line parsed
 * gets 1. Date slices go through Utils.Parse2DateTimeOrDefault, with start-type dates given
 * Utils.DATE_DEB_DEFAUT and end-type dates Utils.DATE_FIN_DEFAUT as the second argument.
 */
namespace Entries
{
    using System;
    using QUATEVIA.API.PP.COMMUN;

    internal class BatchRecord
    {
        /// <summary>
        /// Static, so it is shared by all calls and keeps counting across inputs until
        /// ResetParseCount is called.
        /// </summary>
        private static int lineNumber = 0;
        public int NO_LIG;
        public object NO_SEJ_HAD;
        public int NO_SEJ;
        public object NO_SEQ;
        public object NO_SOUS_SEQ;
        public int NO_SEQ_SOUSEQ;
        public object IPP;
        public DateTime DAT_NAISS;
        public DateTime DAT_ENT;
        public object MODENT_PROV;
        public DateTime DAT_SOR;
        public object MODSOR_DEST;
        public DateTime DAT_DEB_SEQ;
        public DateTime DAT_FIN_SEQ;
        public DateTime DAT_DEB_SOUS_SEQ;
        public DateTime DAT_FIN_SOUS_SEQ;
        public object DER_SOUS_SEQ;
        public BatchRecord() { }

        public static void ResetParseCount()
        {
            lineNumber = 0;
        }

        /// <summary>
        /// Returns null for any length other than 114. A non-numeric NO_SEJ throws, since only the
        /// key is guarded.
        /// </summary>
        public static BatchRecord ParseLine(string line)
        {
            // Counted before validation, so NO_LIG matches the line's position even when
            // earlier lines were rejected.
            lineNumber++;
            // The length must match exactly, so a line with trailing data past 114 characters is
            // rejected as well.
            if (line.Length != 114)
                return null;

            int checksum;
            // The key is built from the NO_SEQ and NO_SOUS_SEQ fields at 25 and 29, each zero-padded
            // to 4. If it does not convert, it is set to -1.
            try
            {
                checksum = Convert.ToInt32(string.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0AewAxAH0A"),
                    line.Substring(25, 4).Trim().PadLeft(4, '0'),
                    line.Substring(29, 4).Trim().PadLeft(4, '0')));
            }
            catch
            {
                // The record is still built with -1 as its key, so callers get -1 rather than an
                // exception.
                checksum = -1;
            }

            BatchRecord record = new BatchRecord();
            record.NO_LIG = lineNumber;
            record.NO_SEJ_HAD = line.Substring(0, 20);
            // Convert.ToInt32 accepts surrounding spaces, so " 0042" gives 42, but an all-blank
            // slice throws and aborts the parse.
            record.NO_SEJ = Convert.ToInt32(line.Substring(20, 5));
            // NO_SEQ and NO_SOUS_SEQ keep the raw four-character slices, untrimmed and unpadded,
            // unlike the copies used to build the key.
            record.NO_SEQ = line.Substring(25, 4);
            record.NO_SOUS_SEQ = line.Substring(29, 4);
            record.NO_SEQ_SOUSEQ = checksum;
            record.IPP = line.Substring(33, 20);
            record.DAT_NAISS = Utils.Parse2DateTimeOrDefault(line.Substring(53, 8), Utils.DATE_DEB_DEFAUT);
            record.DAT_ENT = Utils.Parse2DateTimeOrDefault(line.Substring(61, 8), Utils.DATE_DEB_DEFAUT);
            record.MODENT_PROV = line.Substring(69, 2);
            record.DAT_SOR = Utils.Parse2DateTimeOrDefault(line.Substring(71, 8), Utils.DATE_FIN_DEFAUT);

            string destination = line.Substring(79, 2);
            // A slice equal to this fixed two-character string is replaced by
            // Utils.MODSOR_DEST_DEFAUT; any other value is kept as read.
            if (destination != TextDecoder.DecodeBase64Unicode("IAAgAA=="))
                record.MODSOR_DEST = destination;
            else
                record.MODSOR_DEST = Utils.MODSOR_DEST_DEFAUT;

            record.DAT_DEB_SEQ = Utils.Parse2DateTimeOrDefault(line.Substring(81, 8), Utils.DATE_DEB_DEFAUT);
            record.DAT_FIN_SEQ = Utils.Parse2DateTimeOrDefault(line.Substring(89, 8), Utils.DATE_FIN_DEFAUT);
            record.DAT_DEB_SOUS_SEQ = Utils.Parse2DateTimeOrDefault(line.Substring(97, 8), Utils.DATE_DEB_DEFAUT);
            record.DAT_FIN_SOUS_SEQ = Utils.Parse2DateTimeOrDefault(line.Substring(105, 8), Utils.DATE_FIN_DEFAUT);
            // Offset 113 is the last character, which is why a shorter line could not be read to
            // the end.
            record.DER_SOUS_SEQ = line.Substring(113, 1);
            return record;
        }
    }
}
