using System;
using System.Linq;
using QUATEVIA.API.PP.COMMUN;
using QUATEVIA.API.PP.HAD.PAPRICA;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        #region LIGNES

        private static int GetRecordYear(Ordering.FullRecord record) => record.Checksum;

        /// <summary>
        /// Splits the text on the decoded separator and takes the first two pieces: the first is
        /// the key and the second is split again into a list. A line with no separator throws
        /// IndexOutOfRangeException at index 1, and anything after a second separator is dropped.
        /// </summary>
        private static LegLine<string, string[]> ParseLine(string text) => new LegLine<string, string[]>(text.Split(TextDecoder.DecodeBase64Unicode("fAA=").ToCharArray())[0], text.Split(TextDecoder.DecodeBase64Unicode("fAA=").ToCharArray())[1].Split(TextDecoder.DecodeBase64Unicode("OwA=").ToCharArray()));

        private static Entries.BatchRecord ToDetail(string text) => (Entries.BatchRecord)LookupValue(text);

        private static Customers.SummaryRecord ToHadItem(string text) => (Customers.SummaryRecord)ResolveDisplayValue(text);

        private static Records.ExtendedRecord ToReference(string text) => (Records.ExtendedRecord)ResolveSecondValue(text);

        private static int GetLineCode(TrailerRecordLayout.TrailerRecord line) => line.RecordCount;

        private static int GetRecordPeriod(Ordering.FullRecord record) => record.Count;

        private static JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> PairLines(TrailerRecordLayout.TrailerRecord line, Ordering.FullRecord record) => new JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord>(line, record);

        /// <summary>
        /// A trailer line belongs to a record only when its HashTotal equals the record's Checksum.
        /// The line builders below copy Checksum into HashTotal so that generated lines pass this
        /// test.
        /// </summary>
        private static bool MatchesYear(JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> pair) => pair.a.HashTotal == pair.b.Checksum;

        /// <summary>
        /// The grouping key combines the line's RecordCount and HashTotal with the record's Header,
        /// Reference and Code. Lines that agree on all five collapse into one group.
        /// </summary>
        private static Composite<int, int, string, string, string> BuildSequenceKey(JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> pair) => new Composite<int, int, string, string, string>(pair.a.RecordCount, pair.a.HashTotal, (string)pair.b.Header, (string)pair.b.Reference, (string)pair.b.Code);

        private static TrailerRecordLayout.TrailerRecord SelectLine(JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord> pair) => pair.a;

        private static IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> PassThroughGroup(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group;

        private static int GetKeyNumber(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group.Key.NO_SEJ;

        private static string GetSequence(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group.Key.NO_SEQ;

        private static string GetSubSequence(IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group) => group.Key.NO_SOUS_SEQ;

        private static string GetLineText(TrailerRecordLayout.TrailerRecord line) => (string)line.Footer;

        private static string GetLineValue(TrailerRecordLayout.TrailerRecord line) => (string)line.Footer;

        private static CodeBox<string> WrapError(TrailerRecordLayout.TrailerRecord line) => new CodeBox<string>((string)line.Footer);

        private static string GetErrorCode(CodeBox<string> box) => box.CODE_ERR;

        private static int GetLineIndex(TrailerRecordLayout.TrailerRecord line) => line.RecordCount;

        #endregion LIGNES

        #region DETAILS

        private static int GetDetailNumber(Entries.BatchRecord detail) => detail.NO_SEJ;

        private static JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord> PairLineDetail(TrailerRecordLayout.TrailerRecord line, Entries.BatchRecord detail) => new JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord>(line, detail);

        /// <summary>
        /// Three conditions must all hold: the HashTotal/Checksum pair must match, FinishDate must
        /// be strictly later than the decoded cut-off date, and Footer must begin with one of three
        /// decoded prefixes. A null Footer throws here rather than filtering the pair out.
        /// </summary>
        private static bool IsActiveDetail(JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord> pair) => pair.a.HashTotal == pair.b.NO_SEQ_SOUSEQ && pair.b.DAT_FIN_SOUS_SEQ > DateTime.ParseExact(TextDecoder.DecodeBase64Unicode("MgA4AC8AMAAyAC8AMgAwADEAMAA="), Utils.DATE_FORMAT, Utils.DATE_PROVIDER) && (((string)pair.a.Footer).StartsWith(TextDecoder.DecodeBase64Unicode("UwA=")) || ((string)pair.a.Footer).StartsWith(TextDecoder.DecodeBase64Unicode("RQA=")) || ((string)pair.a.Footer).StartsWith(TextDecoder.DecodeBase64Unicode("UgA=")));

        private static CodeEntry<int, string> BuildErrorLine(JoinedPair<TrailerRecordLayout.TrailerRecord, Entries.BatchRecord> pair) => new CodeEntry<int, string>(pair.b.NO_LIG, (string)pair.a.Footer);

        /// <summary>
        /// True when the code is absent from LOF_ERR_NON_BLOQ. A null CODE_ERR is passed straight
        /// to Contains.
        /// </summary>
        private static bool IsNotBlockingError(CodeEntry<int, string> entry) => !PapricaSeqErrCodes.LOF_ERR_NON_BLOQ.Contains(entry.CODE_ERR);

        private static Boxed<int> WrapLineNumber(CodeEntry<int, string> entry) => new Boxed<int>(entry.NO_LIG);

        private static int GetLineNumber(Boxed<int> boxed) => boxed.NO_LIG;

        #endregion DETAILS

        #region PERIODE

        /// <summary>
        /// The record qualifies only if ReviewDate differs from Utils.DATE_FIN_DEFAUT and falls
        /// after the end of the current Period/Year. A ReviewDate left at the default end date is
        /// therefore never reported.
        /// </summary>
        private bool IsInReviewPeriod(Ordering.FullRecord record) => DatesDiffer(record.ReviewDate, Utils.DATE_FIN_DEFAUT) && IsAfter(record.ReviewDate, GetPeriodEnd(Period, Year));

        /// <summary>
        /// Count and Checksum are copied so the error line joins back to its record on the same
        /// keys the other joins use.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord BuildLine(Ordering.FullRecord record)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = record.Count;
            line.HashTotal = record.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UgA4ADAAMwA=");
            return line;
        }

        /// <summary>
        /// This uses the same rule as IsInReviewPeriod, but tests ClosingDate instead of
        /// ReviewDate.
        /// </summary>
        private bool IsInPeriodOfOrigin(Ordering.FullRecord record) => DatesDiffer(record.ClosingDate, Utils.DATE_FIN_DEFAUT) && IsAfter(record.ClosingDate, GetPeriodEnd(Period, Year));

        /// <summary>
        /// This differs from BuildLine only in the error code written to Footer.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord BuildFilteredLine(Ordering.FullRecord record)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = record.Count;
            line.HashTotal = record.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UgA4ADAANAA=");
            return line;
        }

        #endregion PERIODE

        #region COMPARAISONS

        private static int GetRecordNumber(Ordering.FullRecord record) => record.Count;

        private static int GetComparePeriod(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairByPeriod(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Both sides are cast to string, so != compares values rather than references. Two nulls
        /// count as equal, and null against "" counts as different.
        /// </summary>
        private static bool DiffersByName(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Label != (string)pair.b.IPP;

        /// <summary>
        /// Each comparison below is paired with its own builder. The builders differ only in the
        /// Footer code, so changing a comparison's builder changes which error that mismatch
        /// reports.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord CreateStatusLineFirst(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADAAMAA=");
            return line;
        }

        private static int GetRecordCount(Ordering.FullRecord record) => record.Count;

        private static int GetCompareNumber(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairByCode(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// A mismatch is flagged on any difference in BeginDate, so a difference in time of day
        /// alone also counts if the members hold full timestamps.
        /// </summary>
        private static bool DiffersByKind(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.BeginDate != pair.b.DAT_NAISS;

        private static TrailerRecordLayout.TrailerRecord CreateStatusLineSecond(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADAAMQA=");
            return line;
        }

        private static int GetRecordIndex(Ordering.FullRecord record) => record.Count;

        private static int GetCompareIndex(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairByIndex(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// This compares the record's Tag with the line's SEXE, which are crossed members.
        /// DiffersByLabel makes the reverse crossing.
        /// </summary>
        private static bool DiffersByCode(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Tag != (string)pair.b.SEXE;

        private static TrailerRecordLayout.TrailerRecord CreateStatusLineThird(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADAAMgA=");
            return line;
        }

        private static int GetRecordOrder(Ordering.FullRecord record) => record.Count;

        private static int GetCompareOrder(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairByOrder(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// This is the same exact-equality test as DiffersByKind, applied to EndDate.
        /// </summary>
        private static bool DiffersByStatus(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.EndDate != pair.b.DAT_ENT;

        private static TrailerRecordLayout.TrailerRecord CreateStatusLineFourth(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADAAMwA=");
            return line;
        }

        private static int GetRecordSequence(Ordering.FullRecord record) => record.Count;

        private static int GetCompareSequence(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairBySequence(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        private static bool DiffersByLabel(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Status != (string)pair.b.MODENT_PROV;

        private static TrailerRecordLayout.TrailerRecord CreateStatusLineFifth(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADAANAA=");
            return line;
        }

        private static int GetRecordPosition(Ordering.FullRecord record) => record.Count;

        private static int GetComparePosition(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> NewRecordPair(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// A ReviewDate still at the default end date is treated as not set.
        /// </summary>
        private static bool HasValidEndDate(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.ReviewDate != Utils.DATE_FIN_DEFAUT && pair.a.ReviewDate != pair.b.DAT_SOR;

        private static TrailerRecordLayout.TrailerRecord BuildFirstResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADAANQA=");
            return line;
        }

        private static int GetSourceNumber(Ordering.FullRecord record) => record.Count;

        private static int GetTargetNumber(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairRecordsForSearch(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// A Suffix still at the default exit mode is skipped rather than reported.
        /// </summary>
        private static bool HasDestinationChanged(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Suffix != Utils.MODSOR_DEST_DEFAUT && (string)pair.a.Suffix != (string)pair.b.MODSOR_DEST;

        private static TrailerRecordLayout.TrailerRecord BuildSecondResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADAANgA=");
            return line;
        }

        private static int ReadSourceCount(Ordering.FullRecord record) => record.Count;

        private static int ReadTargetCount(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairRecordsForMatch(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        private static bool IsFlaggedAndMismatched(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.Checksum != pair.b.NO_SEQ_SOUSEQ;

        private static TrailerRecordLayout.TrailerRecord BuildThirdResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UgA4ADAAMQA=");
            return line;
        }

        private static int ReadSourceTotal(Ordering.FullRecord record) => record.Count;

        private static int ReadTargetTotal(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairRecordsForCheck(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// This flags a match rather than a difference, for records that are not the last
        /// sub-sequence.
        /// </summary>
        private static bool IsPendingMatchedDate(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category != TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.ValidTo == pair.b.DAT_SOR && pair.a.ValidTo != Utils.DATE_FIN_DEFAUT;

        private static TrailerRecordLayout.TrailerRecord BuildFourthResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UgA4ADAANQA=");
            return line;
        }

        private static int ReadSourceValue(Ordering.FullRecord record) => record.Count;

        private static int ReadTargetValue(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairRecordsForValidation(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Integer division compares only the sequence part of Checksum and NO_SEQ_SOUSEQ.
        /// </summary>
        private static bool IsCodeMatchedWithinBatch(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.b.DER_SOUS_SEQ == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.ClosingDate != Utils.DATE_FIN_DEFAUT && pair.a.Checksum / 10000 == pair.b.NO_SEQ_SOUSEQ / 10000 && pair.a.ClosingDate != pair.b.DAT_SOR;

        private static TrailerRecordLayout.TrailerRecord BuildFifthResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("RQA3ADAAMwA=");
            return line;
        }

        private static Composite<int, int, string, string, string> CreateSequenceKey(Ordering.FullRecord record) => new Composite<int, int, string, string, string>(record.Count, record.Checksum, (string)record.Header, (string)record.Reference, (string)record.Code);

        private static CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int> CountGroupMembers(IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord> group) => new CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int>(group, group.Count());

        private static bool HasMultipleMembers(CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int> counted) => counted.DoublonsCount > 1;

        /// <summary>
        /// One line per group of records sharing the same identity, whatever the group's size.
        /// </summary>
        private static TrailerRecordLayout.TrailerRecord BuildGroupResultItem(CountedGroup<IGrouping<Composite<int, int, string, string, string>, Ordering.FullRecord>, int> counted)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = counted.g.Key.NO_SEJ;
            line.HashTotal = counted.g.Key.NO_SEQ_SOUSEQ;
            line.Footer = TextDecoder.DecodeBase64Unicode("UgA4ADAAMAA=");
            return line;
        }

        private static int ReadSourceIndex(Ordering.FullRecord record) => record.Count;

        private static int ReadTargetIndex(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairRecordsForSequence(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// For the last sub-sequence, ValidTo must equal both ClosingDate and the line's
        /// DAT_SOR.
        /// </summary>
        private static bool IsSequenceDuplicated(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.Checksum == pair.b.NO_SEQ_SOUSEQ && (pair.a.ValidTo != pair.a.ClosingDate || pair.a.ValidTo != pair.b.DAT_SOR);

        private static TrailerRecordLayout.TrailerRecord BuildSixthResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("RQA3ADAANAA=");
            return line;
        }

        private static int ReadSourceSlot(Ordering.FullRecord record) => record.Count;

        private static int ReadTargetSlot(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairRecordsForBlank(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        private static bool IsBlankDestination(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => (string)pair.a.Category == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.Checksum == pair.b.NO_SEQ_SOUSEQ && string.IsNullOrEmpty(((string)pair.a.Suffix ?? string.Empty).Trim());

        private static TrailerRecordLayout.TrailerRecord BuildSeventhResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UgA4ADAAMgA=");
            return line;
        }

        private static int ReadSourceStatus(Ordering.FullRecord record) => record.Count;

        private static int ReadTargetStatus(Keys.LineRecord line) => line.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Keys.LineRecord> PairRecordsForRange(Ordering.FullRecord record, Keys.LineRecord line) => new JoinedPair<Ordering.FullRecord, Keys.LineRecord>(record, line);

        /// <summary>
        /// Only the record is read: for the first sequence, OpeningDate must equal EndDate.
        /// </summary>
        private static bool IsFirstBatchChanged(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair) => pair.a.Checksum / 10000 == 1 && pair.a.OpeningDate != pair.a.EndDate;

        private static TrailerRecordLayout.TrailerRecord BuildEighthResultItem(JoinedPair<Ordering.FullRecord, Keys.LineRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("RQA3ADAAMgA=");
            return line;
        }

        private static int ReadSourceFlag(Ordering.FullRecord record) => record.Count;

        private static int ReadLookupNumber(Details.CompactRecord record) => record.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairRecordsForNumber(Ordering.FullRecord record, Details.CompactRecord detail) => new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(record, detail);

        private static bool IsLookupMatched(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair) => (string)pair.a.Reference == (string)pair.b.NO_SEQ && pair.a.OpeningDate != pair.b.DAT_DEB_SEQ;

        private static TrailerRecordLayout.TrailerRecord BuildNinthResultItem(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair)
        {
            TrailerRecordLayout.TrailerRecord line = new TrailerRecordLayout.TrailerRecord();
            line.RecordCount = pair.a.Count;
            line.HashTotal = pair.a.Checksum;
            line.Footer = TextDecoder.DecodeBase64Unicode("UwA2ADUAMAA=");
            return line;
        }

        private static int ReadSourceLevel(Ordering.FullRecord record) => record.Count;

        private static int ReadLookupLevel(Details.CompactRecord record) => record.NO_SEJ;

        private static JoinedPair<Ordering.FullRecord, Details.CompactRecord> PairRecordsForLookupCheck(Ordering.FullRecord record, Details.CompactRecord detail) => new JoinedPair<Ordering.FullRecord, Details.CompactRecord>(record, detail);

        private static bool IsLookupDateMatched(JoinedPair<Ordering.FullRecord, Details.CompactRecord> pair) => pair.a.ClosingDate != Utils.DATE_FIN_DEFAUT && (string)pair.a.Reference == (string)pair.b.NO_SEQ && pair.a.ClosingDate != pair.b.DAT_FIN_SEQ;

        #endregion COMPARAISONS
    }
}
