/*
 * Supplies the small functions that match generated trailer lines against Ordering.FullRecord
 * records and reference rows, decide which matches are anomalies, and build the TrailerRecord
 * lines that report them. They take the shapes LINQ joins and groupings use: key selectors on
 * Count, NO_SEJ or StayNumber, result selectors that wrap a match in a JoinedPair, predicates that
 * test a pair, and projections that build or unwrap values. Most builders copy the record's Count
 * and Checksum into the new line, so a line can be joined back to its record and grouped under the
 * same five-part key as the record. Only ExitsAfterPeriod and SequenceEndsAfterPeriod read
 * instance state, Period and Year; every other member is static.
 */
using System;
using System.Linq;
using QUATEVIA.API.PP.COMMUN;
using QUATEVIA.API.PP.HAD.PAPRICA;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        #region LIGNES

        /// <summary>
        /// Checksum acts as the combined sequence and sub-sequence number. Several comparisons
        /// divide it by 10000 to keep only the sequence part, so 20003 and 20007 both give 2.
        /// </summary>
        private static int GetRecordSequenceKey(Ordering.FullRecord record) => record.Checksum;

        /// <summary>
        /// The text is split on the characters of the first decoded separator. The first field
        /// becomes the key, and the second field is split again on the second decoded separator to
        /// give the values. Fields after the second are ignored. Text without the first separator
        /// has no index 1 and throws IndexOutOfRangeException.
        /// </summary>
        private static LegLine<string, string[]> ParseLine(string text) => new LegLine<string, string[]>(text.Split(TextDecoder.DecodeBase64Unicode("fAA=").ToCharArray())[0], text.Split(TextDecoder.DecodeBase64Unicode("fAA=").ToCharArray())[1].Split(TextDecoder.DecodeBase64Unicode("OwA=").ToCharArray()));

        /// <summary>
        /// Each of these three parsers casts the object returned by its matching Parse...Record
        /// method. A result of an incompatible type throws InvalidCastException instead of being
        /// skipped.
        /// </summary>
        private static Entries.BatchRecord ParseTraLine(string text) => (Entries.BatchRecord)ParseTraRecord(text);

        private static Customers.SummaryRecord ParseAnoLine(string text) => (Customers.SummaryRecord)ParseAnoRecord(text);

        private static Records.ExtendedRecord ParseRapssLine(string text) => (Records.ExtendedRecord)ParseRapssRecord(text);

        /// <summary>
        /// A trailer line's StayNumber and a record's Count are the two join keys. Builders copy
        /// Count into StayNumber, so generated lines join back to their own record.
        /// </summary>
        private static int GetLineStayNumber(TrailerRecordLayout.TrailerRecord line) => line.StayNumber;

        /// <summary>
        /// Count holds the record's stay number. The comparison regions below also key records on
        /// it against NO_SEJ.
        /// </summary>
        private static int GetRecordStayNumber(Ordering.FullRecord record) => record.Count;

        /// <summary>
        /// Keeps both sides of a stay-number match so MatchesSequenceKey can then test the second
        /// key.
        /// </summary>
        private static JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> PairLines(TrailerRecordLayout.TrailerRecord line, Ordering.FullRecord record) => new JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord>(line, record);

        /// <summary>
        /// A trailer line belongs to a record only when its SeqSousSeqNumber equals the record's
        /// Checksum. The line builders below copy Checksum into SeqSousSeqNumber so that generated
        /// lines pass this test.
        /// </summary>
        private static bool MatchesSequenceKey(JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> pair) => pair.a.SeqSousSeqNumber == pair.b.Checksum;

        /// <summary>
        /// The grouping key combines the line's StayNumber and SeqSousSeqNumber with the record's
        /// Header, Reference and Code. Lines that agree on all five collapse into one group.
        /// </summary>
        private static Composite<int, int, string, string, string> BuildSequenceKey(JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> pair) => new Composite<int, int, string, string, string>(pair.a.StayNumber, pair.a.SeqSousSeqNumber, (string)pair.b.Header, (string)pair.b.Reference, (string)pair.b.Code);

        /// <summary>
        /// After the join has been filtered, only the trailer line is kept, so the grouping that
        /// follows holds lines and not records.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord SelectLine(JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> pair) => pair.a;

        /// <summary>
        /// Identity projection: the group is returned unchanged, keeping its key and its lines.
        /// </summary>
        private static IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> PassThroughGroup(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group;

        /// <summary>
        /// Reads one part of the group key. GetSequence and GetSubSequence below read two others,
        /// so grouped lines can be reported per stay, sequence and sub-sequence.
        /// </summary>
        private static int GetKeyStayNumber(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group.Key.NO_SEJ;

        private static string GetSequence(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group.Key.NO_SEQ;

        private static string GetSubSequence(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group.Key.NO_SOUS_SEQ;

        /// <summary>
        /// GetLineText and GetLineValue both return ErrorCode as a string, so either works as the
        /// text of a grouped line.
        /// </summary>
        private static string GetLineText(TrailerRecordLayout.TrailerRecord line) => (string)line.ErrorCode;

        private static string GetLineValue(TrailerRecordLayout.TrailerRecord line) => (string)line.ErrorCode;

        /// <summary>
        /// WrapError and GetErrorCode form a round trip: the error code is boxed into a CodeBox and
        /// read back through CODE_ERR.
        /// </summary>
        private static CodeBox<string> WrapError(TrailerRecordLayout.TrailerRecord line) => new CodeBox<string>((string)line.ErrorCode);

        private static string GetErrorCode(CodeBox<string> box) => box.CODE_ERR;

        /// <summary>
        /// Returns StayNumber, not a position within any list.
        /// </summary>
        private static int GetLineIndex(TrailerRecordLayout.TrailerRecord line) => line.StayNumber;

        #endregion LIGNES

        #region DETAILS

        /// <summary>
        /// Detail rows are keyed on NO_SEJ so they can meet trailer lines on StayNumber.
        /// </summary>
        private static int GetDetailNumber(Entries.BatchRecord detail) => detail.NO_SEJ;

        /// <summary>
        /// Keeps the trailer line and its detail row together so IsActiveDetail can compare fields
        /// from both.
        /// </summary>
        private static JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord> PairLineDetail(TrailerRecordLayout.TrailerRecord line, Entries.BatchRecord detail) => new JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord>(line, detail);

        /// <summary>
        /// Three conditions must all hold: the SeqSousSeqNumber/NO_SEQ_SOUSEQ pair must match,
        /// DAT_FIN_SOUS_SEQ must be strictly later than the decoded cut-off date, and ErrorCode must
        /// begin with one of three decoded prefixes. A null ErrorCode throws here rather than
        /// filtering the pair out.
        /// </summary>
        private static bool IsActiveDetail(JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord> pair) => pair.a.SeqSousSeqNumber == pair.b.NO_SEQ_SOUSEQ && pair.b.DAT_FIN_SOUS_SEQ > DateTime.ParseExact(TextDecoder.DecodeBase64Unicode("MgA4AC8AMAAyAC8AMgAwADEAMAA="), Utils.DATE_FORMAT, Utils.DATE_PROVIDER) && (((string)pair.a.ErrorCode).StartsWith(TextDecoder.DecodeBase64Unicode("UwA=")) || ((string)pair.a.ErrorCode).StartsWith(TextDecoder.DecodeBase64Unicode("RQA=")) || ((string)pair.a.ErrorCode).StartsWith(TextDecoder.DecodeBase64Unicode("UgA=")));

        /// <summary>
        /// Keeps only the detail's NO_LIG line number and the trailer line's error code from an
        /// active pair.
        /// </summary>
        private static CodeEntry<int, string> BuildErrorLine(JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord> pair) => new CodeEntry<int, string>(pair.b.NO_LIG, (string)pair.a.ErrorCode);

        /// <summary>
        /// Keeps an entry only when its error code is not in LOF_ERR_NON_BLOQ. Codes found there
        /// are dropped, so the line numbers that follow come only from the remaining codes.
        /// </summary>
        private static bool IsNotBlockingError(CodeEntry<int, string> entry) => !PapricaSeqErrCodes.LOF_ERR_NON_BLOQ.Contains(entry.CODE_ERR);

        /// <summary>
        /// WrapLineNumber and GetLineNumber box NO_LIG into a Boxed value and read it back
        /// unchanged.
        /// </summary>
        private static Boxed<int> WrapLineNumber(CodeEntry<int, string> entry) => new Boxed<int>(entry.NO_LIG);

        private static int GetLineNumber(Boxed<int> boxed) => boxed.NO_LIG;

        #endregion DETAILS

        #region PERIODE

        /// <summary>
        /// A ReviewDate equal to DATE_FIN_DEFAUT counts as unset. Because &amp;&amp;
        /// short-circuits, GetPeriodEnd is not called for such records. Period and Year are read on
        /// every call, so results follow their current values.
        /// </summary>
        private bool ExitsAfterPeriod(Ordering.FullRecord record) => DatesDiffer(record.ReviewDate, Utils.DATE_FIN_DEFAUT) && IsAfter(record.ReviewDate, GetPeriodEnd(Period, Year));

        /// <summary>
        /// Builds the line for a record whose ReviewDate falls after the period end.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateExitAfterPeriodAnomaly(Ordering.FullRecord record)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            // Count goes into StayNumber so that GetLineStayNumber on this line equals
            // GetRecordStayNumber on its record.
            line.StayNumber = record.Count;
            line.SeqSousSeqNumber = record.Checksum;
            // Only this decoded code sets this line apart from the line built by
            // CreateSequenceEndAfterPeriodAnomaly.
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMwA=");
            return line;
        }

        /// <summary>
        /// This uses the same rule as ExitsAfterPeriod, but tests ClosingDate instead of
        /// ReviewDate.
        /// </summary>
        private bool SequenceEndsAfterPeriod(Ordering.FullRecord record) => DatesDiffer(record.ClosingDate, Utils.DATE_FIN_DEFAUT) && IsAfter(record.ClosingDate, GetPeriodEnd(Period, Year));

        /// <summary>
        /// This differs from CreateExitAfterPeriodAnomaly only in the error code written to ErrorCode.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateSequenceEndAfterPeriodAnomaly(Ordering.FullRecord record)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = record.Count;
            line.SeqSousSeqNumber = record.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UgA4ADAANAA=");
            return line;
        }

        #endregion PERIODE

        #region COMPARAISONS

        /// <summary>
        /// In every comparison block below, records are keyed on Count and reference lines on
        /// NO_SEJ, so each record is only compared with lines of the same stay.
        /// </summary>
        private static int GetIppCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetIppCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForIppCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// This is an ordinal, case-sensitive string comparison. Values that differ only in case or
        /// in trailing spaces are reported as different.
        /// </summary>
        private static bool IppDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Label != (string)pair.b.IPP;

        /// <summary>
        /// Each comparison below is paired with its own builder. The builders differ only in the
        /// error code, so changing a comparison's builder changes which error that mismatch
        /// reports.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateIppAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            // The reported stay and sequence numbers come from the record side of the pair, not
            // from the reference line.
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMAA=");
            return line;
        }

        private static int GetBirthDateCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetBirthDateCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForBirthDateCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Unlike ExitDateDiffers, there is no exclusion for a default date. If either side holds a
        /// placeholder, the pair is still reported.
        /// </summary>
        private static bool BirthDateDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.BeginDate != pair.b.DAT_NAISS;

        private static TrailerRecordLayout.TrailerRecord CreateBirthDateAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            // This decoded code marks a birth-date mismatch. The sibling builders each write a
            // different code.
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMQA=");
            return line;
        }

        private static int GetSexCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetSexCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        /// <summary>
        /// Pairs a record with a reference line of the same stay for the sex comparison.
        /// </summary>
        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForSexCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// The record's Tag holds the sex, as the line's SEXE does; EntryModeDiffers likewise
        /// compares the record's Status with the line's MODENT_PROV.
        /// </summary>
        private static bool SexDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Tag != (string)pair.b.SEXE;

        private static TrailerRecordLayout.TrailerRecord CreateSexAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            // The line is built fresh with only three fields set. Any other TrailerRecord fields
            // keep the values its constructor gives them.
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMgA=");
            return line;
        }

        private static int GetEntryDateCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetEntryDateCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        /// <summary>
        /// Pairs a record with a reference line of the same stay for the entry-date comparison.
        /// </summary>
        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForEntryDateCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// This is the same exact-equality test as BirthDateDiffers, applied to EndDate.
        /// </summary>
        private static bool EntryDateDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.EndDate != pair.b.DAT_ENT;

        private static TrailerRecordLayout.TrailerRecord CreateEntryDateAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMwA=");
            return line;
        }

        private static int GetEntryModeCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetEntryModeCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForEntryModeCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Ordinal comparison, as in IppDiffers. A null on one side and a value on the other counts
        /// as a difference.
        /// </summary>
        private static bool EntryModeDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Status != (string)pair.b.MODENT_PROV;

        private static TrailerRecordLayout.TrailerRecord CreateEntryModeAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADAANAA=");
            return line;
        }

        private static int GetExitDateCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetExitDateCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        /// <summary>
        /// Pairs a record with a reference line of the same stay for the exit-date comparison.
        /// </summary>
        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForExitDateCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// A ReviewDate still at the default end date is treated as not set.
        /// </summary>
        private static bool ExitDateDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.ReviewDate != Utils.DATE_FIN_DEFAUT && pair.a.ReviewDate != pair.b.DAT_SOR;

        private static TrailerRecordLayout.TrailerRecord CreateExitDateAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADAANQA=");
            return line;
        }

        private static int GetExitModeCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetExitModeCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        /// <summary>
        /// Pairs a record with a reference line of the same stay for the exit-mode comparison.
        /// </summary>
        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForExitModeCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// A Suffix still at the default exit mode is skipped rather than reported.
        /// </summary>
        private static bool ExitModeDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Suffix != Utils.MODSOR_DEST_DEFAUT && (string)pair.a.Suffix != (string)pair.b.MODSOR_DEST;

        private static TrailerRecordLayout.TrailerRecord CreateExitModeAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            // This decoded code marks an exit-mode mismatch, which is reported only when Suffix is
            // not the default value.
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADAANgA=");
            return line;
        }

        private static int GetLastSubSequenceCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetLastSubSequenceCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForLastSubSequenceCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Category equal to the decoded flag marks the record as the last sub-sequence. It is
        /// reported when its Checksum differs from the line's NO_SEQ_SOUSEQ. For example, 20003
        /// against 20004 is reported, while 20004 against 20004 passes.
        /// </summary>
        private static bool LastSubSequenceDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.Checksum != pair.b.NO_SEQ_SOUSEQ;

        private static TrailerRecordLayout.TrailerRecord CreateLastSubSequenceAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            // This decoded code marks a last-sub-sequence number mismatch found by
            // LastSubSequenceDiffers.
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMQA=");
            return line;
        }

        private static int GetEarlierSubSequenceEndCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetEarlierSubSequenceEndCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        /// <summary>
        /// Pairs a record with a reference line of the same stay for the earlier-sub-sequence end
        /// check.
        /// </summary>
        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForEarlierSubSequenceEndCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// This flags a match rather than a difference, for records that are not the last
        /// sub-sequence.
        /// </summary>
        private static bool EarlierSubSequenceEndsOnExitDate(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category != TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.ValidTo == pair.b.DAT_SOR && pair.a.ValidTo != Utils.DATE_FIN_DEFAUT;

        private static TrailerRecordLayout.TrailerRecord CreateEarlierSubSequenceEndAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            // As in the other builders, the line is tied to one record through Count and Checksum,
            // even though the check that triggers it reads the reference line's DAT_SOR.
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UgA4ADAANQA=");
            return line;
        }

        private static int GetLastSequenceEndCheckStayKey(Ordering.FullRecord record) => record.Count;

        /// <summary>
        /// NO_SEJ on the reference line is the stay number that meets the record's Count.
        /// </summary>
        private static int GetLastSequenceEndCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForLastSequenceEndCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Integer division compares only the sequence part of Checksum and NO_SEQ_SOUSEQ.
        /// </summary>
        private static bool LastSequenceEndDiffersFromExitDate(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.b.DER_SOUS_SEQ == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.ClosingDate != Utils.DATE_FIN_DEFAUT && pair.a.Checksum / 10000 == pair.b.NO_SEQ_SOUSEQ / 10000 && pair.a.ClosingDate != pair.b.DAT_SOR;

        /// <summary>
        /// Builds the line for a final sub-sequence whose sequence end date does not match the exit
        /// date. Sequences match when the quotients agree, for example 20003 and 20007 both give 2,
        /// while 30001 gives 3 and is not compared.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateLastSequenceEndAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            // The decoded codes written by the sequence-end and sequence-start builders differ
            // from one another and from the period and comparison codes above.
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAAMwA=");
            return line;
        }

        /// <summary>
        /// Builds the same five-part key that BuildSequenceKey builds from a line-and-record pair,
        /// but from the record alone, using Count and Checksum where BuildSequenceKey uses the
        /// line's StayNumber and SeqSousSeqNumber. For lines made by the builders these values are
        /// equal, so both groupings line up.
        /// </summary>
        private static Composite<int, int, string, string, string> CreateSequenceKey(Ordering.FullRecord record) => new Composite<int, int, string, string, string>(record.Count, record.Checksum, (string)record.Header, (string)record.Reference, (string)record.Code);

        /// <summary>
        /// Count() enumerates the group once and stores the total beside it, so HasMultipleMembers
        /// can test the total without enumerating the group again.
        /// </summary>
        private static CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int> CountGroupMembers(IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord> group) => new CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int>(group, group.Count());

        /// <summary>
        /// A group is a duplicate only when it has more than one member. Two records with the same
        /// Count, Checksum, Header, Reference and Code give 2 and are reported, while a single
        /// record gives 1 and is not.
        /// </summary>
        private static bool HasMultipleMembers(CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int> counted) => counted.DoublonsCount > 1;

        /// <summary>
        /// One line per group of records sharing the same identity, whatever the group's size.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateDuplicateAnomaly(CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int> counted)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            // StayNumber and SeqSousSeqNumber come from the group key rather than from any one
            // member, since every member shares that key.
            line.StayNumber = counted.g.Key.NO_SEJ;
            line.SeqSousSeqNumber = counted.g.Key.NO_SEQ_SOUSEQ;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMAA=");
            return line;
        }

        private static int GetLastSubSequenceEndCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetLastSubSequenceEndCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        /// <summary>
        /// Pairs a record with a reference line of the same stay for the last-sub-sequence end
        /// check.
        /// </summary>
        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForLastSubSequenceEndCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// For the last sub-sequence, ValidTo must equal both ClosingDate and the line's
        /// DAT_SOR.
        /// </summary>
        private static bool LastSubSequenceEndDiffers(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.Checksum == pair.b.NO_SEQ_SOUSEQ && (pair.a.ValidTo != pair.a.ClosingDate || pair.a.ValidTo != pair.b.DAT_SOR);

        private static TrailerRecordLayout.TrailerRecord CreateLastSubSequenceEndAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            // The line reports the record's own stay and sequence numbers, even when only the
            // ValidTo and ClosingDate test failed.
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAANAA=");
            return line;
        }

        private static int GetBlankExitModeCheckStayKey(Ordering.FullRecord record) => record.Count;

        private static int GetBlankExitModeCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForBlankExitModeCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Suffix is coalesced to empty and trimmed before the test, so a null, empty or
        /// whitespace-only value all count as blank. For example, "  " trims to nothing and is
        /// reported. The check applies only when Category marks the last sub-sequence and the
        /// Checksum matches the line's NO_SEQ_SOUSEQ.
        /// </summary>
        private static bool LastSubSequenceHasBlankExitMode(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.Checksum == pair.b.NO_SEQ_SOUSEQ && string.IsNullOrEmpty(((string)pair.a.Suffix ?? string.Empty).Trim());

        private static TrailerRecordLayout.TrailerRecord CreateBlankExitModeAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            // This decoded code marks a blank exit mode on the last sub-sequence.
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMgA=");
            return line;
        }

        private static int GetFirstSequenceStartCheckStayKey(Ordering.FullRecord record) => record.Count;

        /// <summary>
        /// The reference line only supplies the stay-number join. The predicate for this check
        /// reads fields from the record side alone.
        /// </summary>
        private static int GetFirstSequenceStartCheckReferenceKey(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairForFirstSequenceStartCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Only the record is read: for the first sequence, OpeningDate must equal EndDate.
        /// </summary>
        private static bool FirstSequenceStartDiffersFromEntryDate(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.Checksum / 10000 == 1 && pair.a.OpeningDate != pair.a.EndDate;

        /// <summary>
        /// Reports a first sequence whose OpeningDate does not equal EndDate. A Checksum of 10003
        /// gives 1 and is checked, while 20001 gives 2 and is skipped.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateFirstSequenceStartAnomaly(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAAMgA=");
            return line;
        }

        private static int GetSequenceStartCheckStayKey(Ordering.FullRecord record) => record.Count;

        /// <summary>
        /// Sequence checks join against Details.CompactRecord rows instead of Keys.LineRecord,
        /// still keyed on NO_SEJ.
        /// </summary>
        private static int GetSequenceStartCheckReferenceKey(Details.CompactRecord record) => record.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairForSequenceStartCheck(Ordering.FullRecord record, Details.CompactRecord detail) => new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(record, detail);

        /// <summary>
        /// Reference is compared with NO_SEQ as strings first, so only the detail row of the same
        /// sequence has its DAT_DEB_SEQ compared with OpeningDate. Rows for other sequences of the
        /// same stay return false.
        /// </summary>
        private static bool SequenceStartDiffers(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair) => (string)pair.a.Reference == (string)pair.b.NO_SEQ && pair.a.OpeningDate != pair.b.DAT_DEB_SEQ;

        /// <summary>
        /// Builds the line for a sequence whose OpeningDate differs from its detail row's
        /// DAT_DEB_SEQ.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateSequenceStartAnomaly(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.StayNumber = pair.a.Count;
            line.SeqSousSeqNumber = pair.a.Checksum;
            line.ErrorCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMAA=");
            return line;
        }

        private static int GetSequenceEndCheckStayKey(Ordering.FullRecord record) => record.Count;

        /// <summary>
        /// Same stay-number key as GetSequenceStartCheckReferenceKey, applied to the sequence-end
        /// check.
        /// </summary>
        private static int GetSequenceEndCheckReferenceKey(Details.CompactRecord record) => record.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairForSequenceEndCheck(Ordering.FullRecord record, Details.CompactRecord detail) => new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(record, detail);

        /// <summary>
        /// The default-date test comes first, so a record whose ClosingDate is still
        /// DATE_FIN_DEFAUT is skipped without comparing Reference or DAT_FIN_SEQ. Otherwise the
        /// detail row must be for the same sequence, and only then is ClosingDate compared with
        /// DAT_FIN_SEQ.
        /// </summary>
        private static bool SequenceEndDiffers(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair) => pair.a.ClosingDate != Utils.DATE_FIN_DEFAUT && (string)pair.a.Reference == (string)pair.b.NO_SEQ && pair.a.ClosingDate != pair.b.DAT_FIN_SEQ;

        #endregion COMPARAISONS
    }
}
