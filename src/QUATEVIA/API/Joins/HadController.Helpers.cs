/*
 * Supplies HadController with two kinds of small static helpers. The first kind are one-purpose
 * functions over Finance.SejourRecord paired with Accounts.DataRecord or Reporting.PageRecord: int
 * keys from each side, pair builders, predicates over a pair, a six-part key builder and readers
 * of a grouping's key. The second kind are object-typed wrappers around framework calls for files,
 * strings, dates, readers and writers, plus record parsers. Each wrapper casts its arguments back
 * to the concrete type, so a wrong runtime type raises InvalidCastException at the cast rather
 * than at the caller. None of these helpers keeps state of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QUATEVIA.API.PP.COMMUN;
using PA = QUATEVIA.API.PP.HAD.PAPRICA;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// The object EventCode is cast to string, so a non-string value throws
        /// InvalidCastException here.
        /// </summary>
        private static CodeBox<string> WrapRecordCode(Finance.SejourRecord record)
        {
            return new CodeBox<string>((string)record.EventCode);
        }

        private static string UnwrapCode(CodeBox<string> box)
        {
            return box.CODE_ERR;
        }

        private static int GetEntryNumber(Finance.SejourRecord record)
        {
            return record.SeqEntryNumber;
        }

        /// <summary>
        /// The int key on the DataRecord side is its Quantity field, matched by value against the
        /// record's SeqEntryNumber from GetEntryNumber.
        /// </summary>
        private static int GetLineNumber(Accounts.DataRecord record)
        {
            return record.Quantity;
        }

        private static JoinedPair<Finance.SejourRecord, Accounts.DataRecord> MakeRecordPair(Finance.SejourRecord sejour, Accounts.DataRecord record)
        {
            return new JoinedPair<Finance.SejourRecord, Accounts.DataRecord>(sejour, record);
        }

        /// <summary>
        /// Keeps a pair only when the SejourRecord's SeqFactNumber equals the DataRecord's
        /// Priority.
        /// </summary>
        private static bool SameFactNumber(JoinedPair<Finance.SejourRecord, Accounts.DataRecord> pair)
        {
            return pair.First.SeqFactNumber == pair.Second.Priority;
        }

        /// <summary>
        /// The key takes four values from the SejourRecord and two from the DataRecord, so pairs
        /// that share all six land in one group.
        /// </summary>
        private static KeySextet<int, int, string, string, string, string> BuildSeqKey(JoinedPair<Finance.SejourRecord, Accounts.DataRecord> pair)
        {
            return new KeySextet<int, int, string, string, string, string>(pair.First.SeqEntryNumber, pair.First.SeqFactNumber, (string)pair.First.SeqNumber, (string)pair.First.SousSeqNumber, pair.Second.Identifier, pair.Second.Category);
        }

        private static Finance.SejourRecord GetRecord(JoinedPair<Finance.SejourRecord, Accounts.DataRecord> pair)
        {
            return pair.First;
        }

        private static IGrouping<KeySextet<int, int, string, string, string, string>, Finance.SejourRecord> AsGroup(IGrouping<KeySextet<int, int, string, string, string, string>, Finance.SejourRecord> group)
        {
            return group;
        }

        private static int GetKeyEntrySeqNumber(IGrouping<KeySextet<int, int, string, string, string, string>, Finance.SejourRecord> group)
        {
            return group.Key.NO_SEQ_ENT;
        }

        private static int GetKeyFactSeqNumber(IGrouping<KeySextet<int, int, string, string, string, string>, Finance.SejourRecord> group)
        {
            return group.Key.NO_SEQ_FACT;
        }

        private static string GetKeySeqNumber(IGrouping<KeySextet<int, int, string, string, string, string>, Finance.SejourRecord> group)
        {
            return group.Key.NO_SEQ;
        }

        private static string GetKeySousSeqNumber(IGrouping<KeySextet<int, int, string, string, string, string>, Finance.SejourRecord> group)
        {
            return group.Key.NO_SOUS_SEQ;
        }

        private static string GetEventCode(Finance.SejourRecord record)
        {
            return (string)record.EventCode;
        }

        private static string ReadEventCode(Finance.SejourRecord record)
        {
            return (string)record.EventCode;
        }

        private static CodeBox<string> WrapEventStatus(Finance.SejourRecord record)
        {
            return new CodeBox<string>((string)record.EventCode);
        }

        private static string UnwrapErrorCode(CodeBox<string> box)
        {
            return box.CODE_ERR;
        }

        private static int GetSeqEntryIndex(Finance.SejourRecord record)
        {
            return record.SeqEntryNumber;
        }

        private static int GetPageLevel(Reporting.PageRecord record)
        {
            return record.Level;
        }

        private static JoinedPair<Finance.SejourRecord, Reporting.PageRecord> MakeActRecordPair(Finance.SejourRecord sejour, Reporting.PageRecord record)
        {
            return new JoinedPair<Finance.SejourRecord, Reporting.PageRecord>(sejour, record);
        }

        /// <summary>
        /// All five conditions must hold; because &amp;&amp; short-circuits, the date and prefix
        /// tests run only after the three field comparisons succeed. The sequence fields are cast
        /// to string and compared with ==, which tests value equality, and two null values count as
        /// equal.
        /// </summary>
        private static bool IsMatchingSequence(JoinedPair<Finance.SejourRecord, Reporting.PageRecord> pair)
        {
            return pair.First.SeqFactNumber == pair.Second.Amount
                && (string)pair.First.SeqNumber == (string)pair.Second.Category
                && (string)pair.First.SousSeqNumber == (string)pair.Second.Status
                && pair.Second.FinishDate > DateTime.ParseExact(TextDecoder.DecodeBase64Unicode("MgA4AC8AMAAyAC8AMgAwADEAMAA="), Utils.DATE_FORMAT, Utils.DATE_PROVIDER)
                && (((string)pair.First.EventCode).StartsWith(TextDecoder.DecodeBase64Unicode("UwA="))
                    || ((string)pair.First.EventCode).StartsWith(TextDecoder.DecodeBase64Unicode("RQA="))
                    || ((string)pair.First.EventCode).StartsWith(TextDecoder.DecodeBase64Unicode("UgA=")));
        }

        /// <summary>
        /// Pairs the page record's ParseSequence with the sejour's event code.
        /// </summary>
        private static CodeEntry<int, string> BuildLineError(JoinedPair<Finance.SejourRecord, Reporting.PageRecord> pair)
        {
            return new CodeEntry<int, string>(pair.Second.ParseSequence, (string)pair.First.EventCode);
        }

        /// <summary>
        /// An entry is blocking unless its code appears in the non-blocking list, so an unlisted
        /// code counts as blocking.
        /// </summary>
        private static bool IsBlockingError(CodeEntry<int, string> entry)
        {
            return !PA.PapricaSeqErrCodes.LOF_ERR_NON_BLOQ.Contains(entry.CODE_ERR);
        }

        private static Boxed<int> WrapLineNumber(CodeEntry<int, string> entry)
        {
            return new Boxed<int>(entry.NO_LIG);
        }

        private static int UnwrapLineNumber(Boxed<int> boxed)
        {
            return boxed.NO_LIG;
        }

        /// <summary>
        /// On .NET Framework this is the system ANSI code page; on .NET Core and later it is UTF-8.
        /// </summary>
        internal static object GetDefaultEncoding()
        {
            return Encoding.Default;
        }

        /// <summary>
        /// Loads the whole file into memory at once and throws FileNotFoundException if the path
        /// does not exist.
        /// </summary>
        internal static object ReadAllLinesWithEncoding(object path, object encoding)
        {
            return File.ReadAllLines((string)path, (Encoding)encoding);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when start plus length runs past the end; for
        /// example, "ABCDE" with start 3 and length 3 fails.
        /// </summary>
        internal static object SubstringOf(object text, int start, int length)
        {
            return ((string)text).Substring(start, length);
        }

        /// <summary>
        /// A null string gives 0, and surrounding spaces are accepted, so " 12 " gives 12; any
        /// non-numeric text throws FormatException.
        /// </summary>
        internal static int ToInt32(object text)
        {
            return Convert.ToInt32((string)text);
        }

        internal static object TrimString(object text)
        {
            return ((string)text).Trim();
        }

        /// <summary>
        /// Returns false once the enumerator has passed its last element.
        /// </summary>
        internal static bool MoveNextEnumerator(object enumerator)
        {
            return ((IEnumerator)enumerator).MoveNext();
        }

        /// <summary>
        /// A null argument passes the cast and then throws NullReferenceException on Dispose.
        /// </summary>
        internal static void DisposeObject(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        internal static void ResetPageParseCount()
        {
            Reporting.PageRecord.ResetParseCount();
        }

        /// <summary>
        /// Null and "" both give true; whitespace such as " " gives false.
        /// </summary>
        internal static bool IsNullOrEmptyString(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// DateTime equality compares ticks only, so two values with different Kind but equal ticks
        /// count as equal.
        /// </summary>
        internal static bool DateNotEqual(DateTime first, DateTime second)
        {
            return first != second;
        }

        /// <summary>
        /// The format has exactly one argument, so a placeholder such as {1} throws
        /// FormatException.
        /// </summary>
        internal static object FormatString(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        /// <summary>
        /// PadLeftString("7", 3, '0') gives "007"; when totalWidth is not larger than the length,
        /// the text comes back unchanged.
        /// </summary>
        internal static object PadLeftString(object text, int totalWidth, char paddingChar)
        {
            return ((string)text).PadLeft(totalWidth, paddingChar);
        }

        /// <summary>
        /// Array covariance lets a string[] pass the object[] cast, with each element filling one
        /// placeholder.
        /// </summary>
        internal static void WriteFormattedArray(object writer, object format, object args)
        {
            ((TextWriter)writer).Write((string)format, (object[])args);
        }

        internal static void WriteFormatted(object writer, object format, object arg)
        {
            ((TextWriter)writer).Write((string)format, arg);
        }

        internal static void WriteBlankLine(object writer)
        {
            ((TextWriter)writer).WriteLine();
        }

        /// <summary>
        /// Closing also flushes the writer; later writes through it throw ObjectDisposedException.
        /// </summary>
        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }

        internal static void WriteLineFormatted(object writer, object format, object arg)
        {
            ((TextWriter)writer).WriteLine((string)format, arg);
        }

        internal static void WriteLineText(object writer, object text)
        {
            ((TextWriter)writer).WriteLine((string)text);
        }

        /// <summary>
        /// Returns null at end of input, which is the only signal a reading loop gets to stop.
        /// </summary>
        internal static object ReadLineText(object reader)
        {
            return ((TextReader)reader).ReadLine();
        }

        internal static void CloseReader(object reader)
        {
            ((TextReader)reader).Close();
        }

        /// <summary>
        /// The three parsers differ only in which record type parses the line.
        /// </summary>
        internal static object ParseTraRecord(object text)
        {
            return Reporting.PageRecord.Parse((string)text);
        }

        internal static object ParseAnoRecord(object text)
        {
            return Customers.SummaryRecord.Parse((string)text);
        }

        internal static object ParseRapssRecord(object text)
        {
            return Orders.ReportRecord.Parse((string)text);
        }

        /// <summary>
        /// Passes period first, then year, in the same order Utils.LastDayOfPeriod receives them.
        /// </summary>
        internal static DateTime GetLastDayOfPeriod(int period, int year)
        {
            return Utils.LastDayOfPeriod(period, year);
        }

        internal static bool IsAfter(DateTime first, DateTime second)
        {
            return first > second;
        }
    }
}
