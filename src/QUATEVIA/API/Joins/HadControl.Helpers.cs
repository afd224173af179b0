/*
 * Holds two groups of static helpers for HadControl. The first builds checks that match a full
 * record to a compact record when the full record's Count equals the compact record's NO_SEJ. For
 * each check there are two key selectors, a pair builder, a predicate that spots a field mismatch
 * once the references agree, and a factory that turns a flagged pair into a TrailerRecord anomaly.
 * The second group wraps string, file, encoding and TextReader/TextWriter calls behind
 * object-typed parameters. Each wrapper casts its arguments, so a value of the wrong runtime type
 * throws InvalidCastException before the call runs.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        #region Methodes

        private static TrailerRecordLayout.TrailerRecord CreateSequenceEndAnomaly(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            // Unlike the other factories, this one has no predicate or key selectors of its own
            // here. It takes whatever pair it is given and stamps its error code on it.
            TrailerRecordLayout.TrailerRecord message = new TrailerRecordLayout.TrailerRecord();
            // Every anomaly factory locates the error the same way: StayNumber comes from the full
            // side's Count and SeqSousSeqNumber from its Checksum. The compact side is never read.
            message.StayNumber = pair.a.Count;
            message.SeqSousSeqNumber = pair.a.Checksum;
            // Each factory gets its error code through TextDecoder from its own fixed literal.
            // Changing the literal changes the code that is reported.
            message.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMQA=");
            return message;
        }

        private static int GetMppCheckStayKey(Ordering.FullRecord source)
        {
            // The pairing key is Count on the full side and NO_SEJ on the compact side (see
            // GetMppCheckReferenceKey). Both must stay int so the join compares them by value.
            return source.Count;
        }

        private static int GetMppCheckReferenceKey(Details.CompactRecord record)
        {
            return record.NO_SEJ;
        }

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairForMppCheck(Ordering.FullRecord source, Details.CompactRecord record)
        {
            return new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(source, record);
        }

        private static bool MppDiffers(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            // Both comparisons use string equality, which is ordinal. Two null references count as
            // equal, so a pair is flagged only when the references match and the amounts differ.
            return (string)pair.a.Reference == (string)pair.b.NO_SEQ && (string)pair.a.Amount != (string)pair.b.MPP;
        }

        private static TrailerRecordLayout.TrailerRecord CreateMppAnomaly(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord message = new TrailerRecordLayout.TrailerRecord();
            message.StayNumber = pair.a.Count;
            message.SeqSousSeqNumber = pair.a.Checksum;
            message.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMgA=");
            return message;
        }

        /// <summary>
        /// These key selectors match GetMppCheckStayKey and GetMppCheckReferenceKey, so every check
        /// pairs records the same way.
        /// </summary>
        private static int GetMpaCheckStayKey(Ordering.FullRecord source)
        {
            return source.Count;
        }

        private static int GetMpaCheckReferenceKey(Details.CompactRecord record)
        {
            return record.NO_SEJ;
        }

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairForMpaCheck(Ordering.FullRecord source, Details.CompactRecord record)
        {
            return new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(source, record);
        }

        private static bool MpaDiffers(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            // This is the same rule as the amount check, applied to Quantity against MPA. A pair
            // whose references differ is never flagged, whatever its quantities.
            return (string)pair.a.Reference == (string)pair.b.NO_SEQ && (string)pair.a.Quantity != (string)pair.b.MPA;
        }

        private static TrailerRecordLayout.TrailerRecord CreateMpaAnomaly(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord message = new TrailerRecordLayout.TrailerRecord();
            message.StayNumber = pair.a.Count;
            message.SeqSousSeqNumber = pair.a.Checksum;
            message.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMwA=");
            return message;
        }

        private static int GetIkCheckStayKey(Ordering.FullRecord source)
        {
            return source.Count;
        }

        private static int GetIkCheckReferenceKey(Details.CompactRecord record)
        {
            return record.NO_SEJ;
        }

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairForIkCheck(Ordering.FullRecord source, Details.CompactRecord record)
        {
            return new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(source, record);
        }

        private static bool IkDiffers(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            // This is the same rule, applied to Description against IK. The comparison is
            // ordinal and case-sensitive, so text that differs only in case or trailing spaces is
            // flagged.
            return (string)pair.a.Reference == (string)pair.b.NO_SEQ && (string)pair.a.Description != (string)pair.b.IK;
        }

        private static TrailerRecordLayout.TrailerRecord CreateIkAnomaly(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord message = new TrailerRecordLayout.TrailerRecord();
            message.StayNumber = pair.a.Count;
            message.SeqSousSeqNumber = pair.a.Checksum;
            message.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADUANAA=");
            return message;
        }

        private static int GetAvqCheckStayKey(Ordering.FullRecord source)
        {
            return source.Count;
        }

        private static int GetAvqCheckReferenceKey(Details.CompactRecord record)
        {
            return record.NO_SEJ;
        }

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairForAvqCheck(Ordering.FullRecord source, Details.CompactRecord record)
        {
            return new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(source, record);
        }

        private static bool AvqDiffers(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            // This is the same rule, applied to Flag against AVQ.
            return (string)pair.a.Reference == (string)pair.b.NO_SEQ && (string)pair.a.Flag != (string)pair.b.AVQ;
        }

        private static TrailerRecordLayout.TrailerRecord CreateAvqAnomaly(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord message = new TrailerRecordLayout.TrailerRecord();
            message.StayNumber = pair.a.Count;
            message.SeqSousSeqNumber = pair.a.Checksum;
            message.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADUANQA=");
            return message;
        }

        private static int GetFirstSubSequenceStartCheckStayKey(Ordering.FullRecord source)
        {
            return source.Count;
        }

        private static int GetFirstSubSequenceStartCheckReferenceKey(Details.CompactRecord record)
        {
            return record.NO_SEJ;
        }

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairForFirstSubSequenceStartCheck(Ordering.FullRecord source, Details.CompactRecord record)
        {
            return new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(source, record);
        }

        private static bool FirstSubSequenceStartDiffers(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            // The extra Checksum % 10000 == 1 test limits this check to the first sub-sequence.
            // For example, 30001 gives 1 and is checked, while 30002 gives 2 and is skipped. A
            // negative Checksum such as -9999 gives -9999 and is skipped.
            return (string)pair.a.Reference == (string)pair.b.NO_SEQ && pair.a.Checksum % 10000 == 1 && pair.a.ProcessedDate != pair.b.DAT_DEB_SEQ;
        }

        private static TrailerRecordLayout.TrailerRecord CreateFirstSubSequenceStartAnomaly(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord message = new TrailerRecordLayout.TrailerRecord();
            message.StayNumber = pair.a.Count;
            message.SeqSousSeqNumber = pair.a.Checksum;
            message.ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAANwA=");
            return message;
        }

        internal static object GetDefaultEncoding()
        {
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core and later. Which bytes the text decodes to therefore depends on the runtime.
            return Encoding.Default;
        }

        internal static object UTF8NoBOMEntteAnsi7bits()
        {
            // UTF-8 without a byte order mark; text that keeps to 7-bit ANSI reads and writes the
            // same in it.
            return new UTF8Encoding(false);
        }

        internal static object ReadAllLinesWithEncoding(object path, object encoding)
        {
            // The whole file is read into memory at once. Lines are split on CR, LF or CRLF, and
            // the terminators are dropped. A missing file throws FileNotFoundException.
            return File.ReadAllLines((string)path, (Encoding)encoding);
        }

        internal static object SubstringText(object text, int startIndex, int length)
        {
            // Substring throws ArgumentOutOfRangeException when startIndex + length runs past the
            // end. For example, "ABCDEF" with 2 and 3 gives "CDE", but 4 and 3 throws.
            return ((string)text).Substring(startIndex, length);
        }

        internal static int ParseInt(object text)
        {
            // Convert.ToInt32 returns 0 for a null string and accepts leading or trailing
            // whitespace, so " 42 " gives 42. Non-digits throw FormatException, and values outside
            // the int range throw OverflowException.
            return Convert.ToInt32((string)text);
        }

        internal static object TrimText(object text)
        {
            // Trim removes whitespace at both ends only; inner spaces stay.
            return ((string)text).Trim();
        }

        internal static bool MoveNextEnumerator(object enumerator)
        {
            // MoveNext returns false once the sequence is exhausted. Current is only valid after a
            // call that returned true.
            return ((IEnumerator)enumerator).MoveNext();
        }

        internal static void DisposeObject(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        internal static void ResetBatchParseCount()
        {
            Entries.BatchRecord.ResetParseCount();
        }

        internal static bool IsNullOrEmptyText(object text)
        {
            // A string of spaces only is neither null nor empty, so it returns false. Call
            // TrimText first when blank lines should count as empty.
            return string.IsNullOrEmpty((string)text);
        }

        internal static bool FileExists(object path)
        {
            // File.Exists returns false, without throwing, for null, empty or invalid paths and
            // for files the caller cannot access.
            return File.Exists((string)path);
        }

        internal static object FormatText(object format, object argument)
        {
            // Only one argument is supplied, so the format may reference {0} alone. A {1} throws
            // FormatException.
            return string.Format((string)format, argument);
        }

        internal static object PadLeftText(object text, int totalWidth, char paddingChar)
        {
            // PadLeft("7", 3, '0') gives "007". A string already at or beyond totalWidth comes
            // back unchanged, never truncated.
            return ((string)text).PadLeft(totalWidth, paddingChar);
        }

        internal static void WriteFormattedArgs(object writer, object format, object arguments)
        {
            ((TextWriter)writer).Write((string)format, (object[])arguments);
        }

        internal static void WriteFormattedValue(object writer, object format, object argument)
        {
            ((TextWriter)writer).Write((string)format, argument);
        }

        internal static void WriteEmptyLine(object writer)
        {
            ((TextWriter)writer).WriteLine();
        }

        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }

        internal static void WriteFormattedLine(object writer, object format, object argument)
        {
            ((TextWriter)writer).WriteLine((string)format, argument);
        }

        internal static void WriteTextLine(object writer, object text)
        {
            ((TextWriter)writer).WriteLine((string)text);
        }

        internal static object ReadTextLine(object reader)
        {
            // ReadLine returns null at end of stream. A read loop should stop on null, not on an
            // empty string, because an empty line returns "".
            return ((TextReader)reader).ReadLine();
        }

        internal static void CloseReader(object reader)
        {
            ((TextReader)reader).Close();
        }

        internal static bool DatesDiffer(DateTime first, DateTime second)
        {
            // DateTime comparison looks only at Ticks and ignores Kind. A local and a UTC value
            // with the same ticks count as equal even though they name different instants.
            return first != second;
        }

        internal static object ParseTraRecord(object line)
        {
            // The line is cast to string before parsing, so a non-string value fails with
            // InvalidCastException rather than a parse error.
            return Entries.BatchRecord.ParseLine((string)line);
        }

        internal static object ParseAnoRecord(object line)
        {
            return Customers.SummaryRecord.Parse((string)line);
        }

        internal static object ParseRapssRecord(object line)
        {
            return Records.ExtendedRecord.ParseExtended((string)line);
        }

        internal static DateTime GetPeriodEnd(int period, int year)
        {
            return QUATEVIA.API.PP.COMMUN.Utils.LastDayOfPeriod(period, year);
        }

        internal static bool IsAfter(DateTime first, DateTime second)
        {
            // The comparison is strict, so equal dates give false. Like DatesDiffer, it ignores
            // Kind.
            return first > second;
        }
        #endregion
    }
}
