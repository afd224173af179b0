/*
 * Static selectors, key functions, filters and record builders shaped for LINQ joins across parsed
 * record types. Text lines become PageRecord, SummaryRecord and ReportRecord objects. Report
 * records are grouped by entry number and sequence, reduced to their highest sub-sequence, then
 * matched to PageRecord rows to build HeaderRecord values. In a separate path, PageRecord and
 * ReportRecord pairs become DetailRecord2 rows, which are merged with SummaryRecord data into
 * DataRecord stays. Those stays are then checked against the reporting period and against
 * SequenceRecord references, each hit producing a SejourRecord. Key selectors come in matching
 * pairs, one for each side of a join, and the filters narrow entry-number matches down to the same
 * sub-sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Accounts;
using QUATEVIA.API.PP.COMMUN;
using Billing;
using Customers;
using Finance;
using Inner;
using Orders;
using Reporting;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Accepts a joined pair only when both sides carry the same NO_SEQ_SOUSEQ, so a match on
        /// the join key alone is not enough.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSequenceMatch(JoinedPair<ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ReportRecord> pair) {
            return pair.a.NO_SEQ_SOUSEQ == pair.b.NO_SEQ_SOUSEQ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SequenceRecord CreateEntryRecord(JoinedPair<ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ReportRecord> pair) {
            // Every value comes from the export row except Note, which comes from the report
            // record's SEXE. LineCount carries NO_SEQ_ENT, Comment carries IPP and StartDate
            // carries DAT_NAISS, and the reference-side checks further down read them back under
            // those names.
            return new SequenceRecord{
                Identifier = pair.a.NO_ENTREE,
                Label = pair.a.NO_FACT,
                LineCount = pair.a.NO_SEQ_ENT,
                TotalCount = pair.a.NO_SEQ_FACT,
                StatusCode = pair.a.NO_SEQ_SOUSEQ,
                Comment = pair.a.IPP,
                Note = pair.b.SEXE,
                StartDate = pair.a.DAT_NAISS,
                EndDate = pair.a.DAT_ENT,
                Reference = pair.a.MODENT_PROV,
                ExitDate = pair.a.DAT_SOR,
                Destination = pair.a.MODSOR_DEST,
                Origin = pair.a.DER_SOUS_SEQ
            };
        }

        /// <summary>
        /// Checksum is the PageRecord field that CreateSubStayRecord copies into NO_SEQ_SOUSEQ, so
        /// it lines up with sub-sequence numbers on the other side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetTraSequenceKey(PageRecord subStay) {
            return subStay.Checksum;
        }

        /// <summary>
        /// Records with the same NO_SEQ_ENT but a different NO_SEQ land in separate groups, because
        /// both parts go into the key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static CompositeKey<int, string> MakeEntrySequenceKey(ReportRecord record) {
            return new CompositeKey<int, string>(record.NO_SEQ_ENT, record.NO_SEQ);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GroupSummary<int, string, string> BuildGroupSummary(IGrouping<CompositeKey<int, string>, ReportRecord> group) {
            int entryNumber = group.Key.NO_SEQ_ENT;
            string sequence = group.Key.NO_SEQ;
            // The delegate is stored in the static maxSequenceSelector on the first call and
            // reused for every later group instead of being rebuilt.
            if (maxSequenceSelector == null) {
                maxSequenceSelector = new Func<ReportRecord, string>(GetRapssSubSequence);
            }
            // Max uses the default string comparer, not numeric order: for sub-sequences "9" and
            // "10" it returns "9". A group produced by GroupBy holds at least one record, so Max
            // never sees an empty input here.
            return new GroupSummary<int, string, string>(entryNumber, sequence, Enumerable.Max<ReportRecord, string>(group, maxSequenceSelector));
        }

        /// <summary>
        /// Entry-number key on the report side; GetGroupEntryNumber supplies the same value from
        /// each summary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRapssEntryNumberForGroups(ReportRecord record) {
            return record.NO_SEQ_ENT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetGroupEntryNumber(GroupSummary<int, string, string> summary) {
            return summary.NO_SEQ_ENT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ReportRecord, GroupSummary<int, string, string>> PairWithGroup(ReportRecord record, GroupSummary<int, string, string> summary) {
            return new JoinedPair<ReportRecord, GroupSummary<int, string, string>>(record, summary);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsLastSubSequenceOfSequence(JoinedPair<ReportRecord, GroupSummary<int, string, string>> pair) {
            // Pairs matched on entry number alone can include summaries of other sequences of the
            // same entry, and the NO_SEQ test drops those. If several records share the highest
            // NO_SOUS_SEQ, all of them pass.
            return pair.a.NO_SEQ == pair.b.NO_SEQ && pair.a.NO_SOUS_SEQ == pair.b.SOUSEQ_MAX;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DetailRecord<int, string, int, string, string, string, string, string> CreateSummaryRow(JoinedPair<ReportRecord, GroupSummary<int, string, string>> pair) {
            // Keeps the three key numbers plus the five values MPP, MPA, IK, AVQ and DP, which
            // CreateSubStayRecord later copies into its HeaderRecord.
            return new DetailRecord<int, string, int, string, string, string, string, string>(pair.a.NO_SEQ_ENT, pair.a.NO_SEQ, pair.a.NO_SEQ_SOUSEQ, pair.a.MPP, pair.a.MPA, pair.a.IK, pair.a.AVQ, pair.a.DP);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetDetailRowEntryNumber(DetailRecord<int, string, int, string, string, string, string, string> row) {
            return row.NO_SEQ_ENT;
        }

        /// <summary>
        /// Level holds the entry number, since CreateSubStayRecord copies Level into NO_SEQ_ENT.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetTraEntryNumberForSequences(PageRecord subStay) {
            return subStay.Level;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<DetailRecord<int, string, int, string, string, string, string, string>, PageRecord> PairWithSubStay(DetailRecord<int, string, int, string, string, string, string, string> row, PageRecord subStay) {
            return new JoinedPair<DetailRecord<int, string, int, string, string, string, string, string>, PageRecord>(row, subStay);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSubStaySequenceMatch(JoinedPair<DetailRecord<int, string, int, string, string, string, string, string>, PageRecord> pair) {
            // Narrows an entry-number match to the same sub-sequence by comparing with Checksum,
            // the PageRecord's sub-sequence value.
            return pair.a.NO_SEQ_SOUSEQ == pair.b.Checksum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static HeaderRecord CreateSubStayRecord(JoinedPair<DetailRecord<int, string, int, string, string, string, string, string>, PageRecord> pair) {
            // Sequence numbers and dates come from the PageRecord, and the five values come from
            // the summary row. Because of the filter above, NO_SEQ_SOUSEQ equals the summary row's
            // value.
            return new HeaderRecord{
                NO_SEQ_ENT = pair.b.Level,
                NO_SEQ_FACT = pair.b.Amount,
                NO_SEQ = pair.b.Category,
                NO_SEQ_SOUSEQ = pair.b.Checksum,
                DAT_DEB_SEQ = pair.b.OpeningDate,
                DAT_FIN_SEQ = pair.b.ClosingDate,
                MPP = pair.a.MPP,
                MPA = pair.a.MPA,
                IK = pair.a.IK,
                AVQ = pair.a.AVQ,
                DP = pair.a.DP
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRapssSubSequence(ReportRecord record) {
            // Serves as the Max selector in BuildGroupSummary, so whatever this returns decides
            // which record counts as the last sub-sequence.
            return record.NO_SOUS_SEQ;
        }

        /// <summary>
        /// Entry-number keys for pairing PageRecord with ReportRecord in the export-row path; Level
        /// on this side, NO_SEQ_ENT on the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetTraEntryNumberForStays(PageRecord subStay) {
            return subStay.Level;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRapssEntryNumberForStays(ReportRecord record) {
            return record.NO_SEQ_ENT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<PageRecord, ReportRecord> PairSubStayWithStay(PageRecord subStay, ReportRecord record) {
            return new JoinedPair<PageRecord, ReportRecord>(subStay, record);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsStayMatch(JoinedPair<PageRecord, ReportRecord> pair) {
            // Same Checksum-to-NO_SEQ_SOUSEQ rule as IsSubStaySequenceMatch, applied here to raw
            // report records instead of summary rows.
            return pair.a.Checksum == pair.b.NO_SEQ_SOUSEQ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DetailRecord2<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> CreateExportRow(JoinedPair<PageRecord, ReportRecord> pair) {
            // Arguments are positional, so their order has to follow the DetailRecord2
            // constructor. Most values come from the PageRecord; SEXE and the five values MPP
            // through DP come from the report record.
            return new DetailRecord2<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string>((string)pair.a.RecordId, (string)pair.a.Code, pair.a.Level, pair.a.Amount, (string)pair.a.Category, (string)pair.a.Status, pair.a.Checksum, (string)pair.a.Label, pair.b.SEXE, pair.a.CreatedOn, pair.a.ValidFrom, (string)pair.a.Suffix, pair.a.ValidTo, (string)pair.a.Destination, pair.a.OpeningDate, pair.a.ClosingDate, pair.a.BeginDate, pair.a.FinishDate, (string)pair.a.Flag, pair.b.MPP, pair.b.MPA, pair.b.IK, pair.b.AVQ, pair.b.DP);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetExportSequenceNumber(DetailRecord2<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> row) {
            return row.NO_SEQ_ENT;
        }

        /// <summary>
        /// NOSEQ_SEJ_ENT is the summary-side key matched against the export row's NO_SEQ_ENT.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetAnoStayNumber(SummaryRecord summary) {
            return summary.NOSEQ_SEJ_ENT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DataRecord CreatePatientStayRecord(DetailRecord2<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> row, SummaryRecord summary) {
            // Merges the export row with NOPAT, DELAI and CODRET from the summary. The later
            // checks read these fields back: Quantity holds NO_SEQ_ENT, Units holds NO_SEQ_SOUSEQ,
            // OrderDate holds DAT_NAISS, ReceivedDate holds DAT_SOR and EndDate holds DAT_FIN_SEQ.
            return new DataRecord{
                Identifier = row.NO_ENTREE,
                Category = row.NO_FACT,
                Quantity = row.NO_SEQ_ENT,
                Priority = row.NO_SEQ_FACT,
                Description = row.NO_SEQ,
                Location = row.NO_SOUS_SEQ,
                Units = row.NO_SEQ_SOUSEQ,
                Customer = row.IPP,
                Supplier = row.SEXE,
                OrderDate = row.DAT_NAISS,
                ShipDate = row.DAT_ENT,
                Tracking = row.MODENT_PROV,
                ReceivedDate = row.DAT_SOR,
                Channel = row.MODSOR_DEST,
                StartDate = row.DAT_DEB_SEQ,
                EndDate = row.DAT_FIN_SEQ,
                DueDate = row.DAT_DEB_SOUS_SEQ,
                PaidDate = row.DAT_FIN_SOUS_SEQ,
                Contact = row.DER_SOUS_SEQ,
                Remarks = row.MPP,
                Currency = row.MPA,
                Tax = row.IK,
                Discount = row.AVQ,
                Subtotal = row.DP,
                Memo = summary.NOPAT,
                DELAI = summary.DELAI,
                Extra = summary.CODRET
            };
        }

        /// <summary>
        /// Quantity is the stay's NO_SEQ_ENT, as set in CreatePatientStayRecord.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetStayEntrySequence(DataRecord stay) {
            return stay.Quantity;
        }

        /// <summary>
        /// Units is the stay's NO_SEQ_SOUSEQ, as set in CreatePatientStayRecord.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetStaySequenceKey(DataRecord stay) {
            return stay.Units;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LegLine<string, string[]> SplitLegLine(string text) {
            // Every character of the first decoded string acts as a separator. Part 0 becomes the
            // first value, and part 1 is split again on the characters of the second decoded
            // string. With separators s1 and s2, "A s1 x s2 y" gives ("A", ["x","y"]). Parts after
            // index 1 are dropped, and a line without any s1 character throws
            // IndexOutOfRangeException when index 1 is read.
            return new LegLine<string, string[]>(text.Split(TextDecoder.DecodeBase64Unicode("fAA=").ToCharArray())[0], text.Split(TextDecoder.DecodeBase64Unicode("fAA=").ToCharArray())[1].Split(TextDecoder.DecodeBase64Unicode("OwA=").ToCharArray()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static PageRecord ParseTraLine(string text) {
            // The cast narrows the general parse result to the record type that this join path
            // expects.
            return (PageRecord)ParseTraRecord(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SummaryRecord ParseAnoLine(string text) {
            return (SummaryRecord)ParseAnoRecord(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ReportRecord ParseRapssLine(string text) {
            return (ReportRecord)ParseRapssRecord(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ExitsAfterPeriod(DataRecord stay) {
            // An exit date equal to Utils.DATE_FIN_DEFAUT never counts, and the && skips the
            // period comparison in that case. The limit is the last day of the instance's Period
            // in Year, which is why this method isn't static.
            return DateNotEqual(stay.ReceivedDate, Utils.DATE_FIN_DEFAUT) && IsAfter(stay.ReceivedDate, GetLastDayOfPeriod(Period, Year));
        }

        /// <summary>
        /// The event code tells this exit-date result apart from the sequence-end one built by
        /// CreateSequenceEndAfterPeriodAnomaly. Both copy the same four sequence numbers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SejourRecord CreateExitAfterPeriodAnomaly(DataRecord stay) {
            // Copies the four sequence identifiers: Quantity (NO_SEQ_ENT), Priority (NO_SEQ_FACT),
            // Description (NO_SEQ) and Location (NO_SOUS_SEQ).
            return new SejourRecord{
                SeqEntryNumber = stay.Quantity,
                SeqFactNumber = stay.Priority,
                SeqNumber = stay.Description,
                SousSeqNumber = stay.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMwA=")
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SequenceEndsAfterPeriod(DataRecord stay) {
            // This uses the same rule as ExitsAfterPeriod but tests the sequence end date. A
            // stay can match one check, both or neither.
            return DateNotEqual(stay.EndDate, Utils.DATE_FIN_DEFAUT) && IsAfter(stay.EndDate, GetLastDayOfPeriod(Period, Year));
        }

        /// <summary>
        /// This shares its key fields with CreateExitAfterPeriodAnomaly and differs only in the
        /// event code, so downstream checks rely on the code alone to tell the two apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SejourRecord CreateSequenceEndAfterPeriodAnomaly(DataRecord stay) {
            return new SejourRecord{
                SeqEntryNumber = stay.Quantity,
                SeqFactNumber = stay.Priority,
                SeqNumber = stay.Description,
                SousSeqNumber = stay.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UgA4ADAANAA=")
            };
        }

        /// <summary>
        /// Joins stays to reference records on entry number. Quantity holds the stay's NO_SEQ_ENT,
        /// and LineCount holds the NO_SEQ_ENT copied from the export row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetIppCheckStayKey(DataRecord stay) {
            return stay.Quantity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetIppCheckReferenceKey(SequenceRecord record) {
            return record.LineCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<DataRecord, SequenceRecord> PairForIppCheck(DataRecord stay, SequenceRecord record) {
            return new JoinedPair<DataRecord, SequenceRecord>(stay, record);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IppDiffers(JoinedPair<DataRecord, SequenceRecord> pair) {
            // Customer holds the stay's IPP and Comment holds the reference record's IPP. String
            // != compares ordinally, so differences in case or spacing count, and null differs
            // from an empty string.
            return pair.a.Customer != (string)pair.b.Comment;
        }

        /// <summary>
        /// Built only for pairs that IppDiffers accepts. The event code separates this
        /// result from the birth-date mismatch produced by CreateBirthDateAnomaly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SejourRecord CreateIppAnomaly(JoinedPair<DataRecord, SequenceRecord> pair) {
            // Uses the same four identifier copies as the period anomalies, so only the event code
            // sets this result apart.
            return new SejourRecord{
                SeqEntryNumber = pair.a.Quantity,
                SeqFactNumber = pair.a.Priority,
                SeqNumber = pair.a.Description,
                SousSeqNumber = pair.a.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMAA=")
            };
        }

        /// <summary>
        /// Same entry-number key as the IPP check; a stay matching several reference records is
        /// compared with each of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetBirthDateCheckStayKey(DataRecord stay) {
            return stay.Quantity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetBirthDateCheckReferenceKey(SequenceRecord record) {
            return record.LineCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<DataRecord, SequenceRecord> PairForBirthDateCheck(DataRecord stay, SequenceRecord record) {
            return new JoinedPair<DataRecord, SequenceRecord>(stay, record);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool BirthDateDiffers(JoinedPair<DataRecord, SequenceRecord> pair) {
            // DateTime != compares ticks only. Values that differ only in Kind are treated as
            // equal, while any time-of-day difference counts as a mismatch.
            return pair.a.OrderDate != pair.b.StartDate;
        }

        /// <summary>
        /// Built only for pairs whose dates differ according to BirthDateDiffers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SejourRecord CreateBirthDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair) {
            // Identifiers are copied from the stay side of the pair, not from the reference
            // record.
            return new SejourRecord{
                SeqEntryNumber = pair.a.Quantity,
                SeqFactNumber = pair.a.Priority,
                SeqNumber = pair.a.Description,
                SousSeqNumber = pair.a.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMQA=")
            };
        }

        /// <summary>
        /// Same entry-number key as the IPP and birth-date checks, so all three pair stays with
        /// reference records in the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetSexCheckStayKey(DataRecord stay) {
            return stay.Quantity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetSexCheckReferenceKey(SequenceRecord record) {
            return record.LineCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<DataRecord, SequenceRecord> PairForSexCheck(DataRecord stay, SequenceRecord record) {
            return new JoinedPair<DataRecord, SequenceRecord>(stay, record);
        }
    }
}
