/*
 * Builds three derived record tables from cached input arrays using LINQ group, join and filter
 * chains, and drives a fixed processing sequence whose caches are released at the end.
 * ProcessRecords reduces traRecords to rows at the maximum sequence per entry number, then matches
 * them with rapssRecords into stayReferences. MatchEpisodes groups rapssRecords by an
 * entry/sequence key, keeps the last sub-sequence rows and joins them to traRecords into
 * sequenceReferences. SortRecords joins traRecords with rapssRecords and then anoRecords, and
 * orders the result into rpssRecords. All three read the tra and rapss caches, and SortRecords
 * also reads the ano cache, so these must be populated before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        private int period;
        private int year;
        private bool isInitialized;
        /// <summary>
        /// Set once RunPipeline has filled the caches, cleared when Process lets them go.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Input caches, null until filled and set back to null by Process on every exit path.
        /// </summary>
        private Reporting.PageRecord[] traRecords;
        private Customers.SummaryRecord[] anoRecords;
        private Orders.ReportRecord[] rapssRecords;
        /// <summary>
        /// Outputs of ProcessRecords, MatchEpisodes and SortRecords respectively, each materialised
        /// with ToArray.
        /// </summary>
        private Inner.SequenceRecord[] stayReferences;
        private Billing.HeaderRecord[] sequenceReferences;
        private Accounts.DataRecord[] rpssRecords;
        private List<Finance.SejourRecord> outputRecords;

        // Delegates cached on first use by the stages.
        private static Func<string, LegLine<string, string[]>> legLineParser;
        private static Func<string, Reporting.PageRecord> traLineParser;
        private static Func<string, Customers.SummaryRecord> anoLineParser;
        private static Func<string, Orders.ReportRecord> rapssLineParser;
        private static Func<Orders.ReportRecord, string> maxSequenceSelector;
        private static Func<Accounts.DataRecord, Finance.SejourRecord> exitAfterPeriodAnomaly, sequenceEndAfterPeriodAnomaly;
        /// <summary>
        /// Each check uses a stay key, a reference key, a pair builder, a filter and an anomaly
        /// builder. The firstSubSequenceStart check has its stay key here, but its reference key,
        /// pair, filter and anomaly are declared separately below and typed on Billing.HeaderRecord
        /// instead of Inner.SequenceRecord.
        /// </summary>
        private static Func<Accounts.DataRecord, int> ippCheckStayKey, birthDateCheckStayKey, sexCheckStayKey, entryDateCheckStayKey, entryModeCheckStayKey, exitDateCheckStayKey, exitModeCheckStayKey, firstSequenceStartCheckStayKey, lastSubSequenceCheckStayKey, earlierSubSequenceEndCheckStayKey, lastSequenceEndCheckStayKey, lastSubSequenceEndCheckStayKey, firstSubSequenceStartCheckStayKey;
        private static Func<Inner.SequenceRecord, int> ippCheckReferenceKey, birthDateCheckReferenceKey, sexCheckReferenceKey, entryDateCheckReferenceKey, entryModeCheckReferenceKey, exitDateCheckReferenceKey, exitModeCheckReferenceKey, firstSequenceStartCheckReferenceKey, lastSubSequenceCheckReferenceKey, earlierSubSequenceEndCheckReferenceKey, lastSequenceEndCheckReferenceKey, lastSubSequenceEndCheckReferenceKey;
        private static Func<Accounts.DataRecord, Inner.SequenceRecord, JoinedPair<Accounts.DataRecord, Inner.SequenceRecord>> ippCheckPair, birthDateCheckPair, sexCheckPair, entryDateCheckPair, entryModeCheckPair, exitDateCheckPair, exitModeCheckPair, firstSequenceStartCheckPair, lastSubSequenceCheckPair, earlierSubSequenceEndCheckPair, lastSequenceEndCheckPair, lastSubSequenceEndCheckPair;
        private static Func<JoinedPair<Accounts.DataRecord, Inner.SequenceRecord>, bool> ippCheckFilter, birthDateCheckFilter, sexCheckFilter, entryDateCheckFilter, entryModeCheckFilter, exitDateCheckFilter, exitModeCheckFilter, firstSequenceStartCheckFilter, lastSubSequenceCheckFilter, earlierSubSequenceEndCheckFilter, lastSequenceEndCheckFilter, lastSubSequenceEndCheckFilter;
        private static Func<JoinedPair<Accounts.DataRecord, Inner.SequenceRecord>, Finance.SejourRecord> ippAnomaly, birthDateAnomaly, sexAnomaly, entryDateAnomaly, entryModeAnomaly, exitDateAnomaly, exitModeAnomaly, firstSequenceStartAnomaly, lastSubSequenceAnomaly, earlierSubSequenceEndAnomaly, lastSequenceEndAnomaly, lastSubSequenceEndAnomaly;
        private static Func<Billing.HeaderRecord, int> firstSubSequenceStartCheckReferenceKey;
        private static Func<Accounts.DataRecord, Billing.HeaderRecord, JoinedPair<Accounts.DataRecord, Billing.HeaderRecord>> firstSubSequenceStartCheckPair;
        private static Func<JoinedPair<Accounts.DataRecord, Billing.HeaderRecord>, bool> firstSubSequenceStartCheckFilter;
        private static Func<JoinedPair<Accounts.DataRecord, Billing.HeaderRecord>, Finance.SejourRecord> firstSubSequenceStartAnomaly;

        /// <summary>
        /// Le finess du CH
        /// </summary>
        public string Finess { get; set; }

        /// <summary>
        /// PEriode de reference
        /// </summary>
        public int Period
        {
            get { return period; }
            set { period = value; }
        }

        /// <summary>
        /// Annee de reference (N)
        /// </summary>
        public int Year
        {
            get { return year; }
            set { year = value; }
        }

        /// <summary>
        /// Ctrl correctement initialisé ? (ie. toutes les données en entrée disponibles) ?
        /// </summary>
        public bool IsInitialized
        {
            get { return isInitialized; }
            set { isInitialized = value; }
        }

        public string RapssFile { get; set; }

        public string TraFile { get; set; }

        public string AnoFile { get; set; }

        public string LegFile { get; set; }

        public string ResultFile { get; set; }

        public HadController()
        {
        }

        /// <summary>
        /// Checks the files, reads them, runs every check and writes the result and RAPSS files;
        /// the caches are let go whatever happens.
        /// </summary>
        public void Process()
        {
            // The steps run in this order, and an exception in any step skips the remaining ones.
            try
            {
                EnsureInputFilesExist();
                RunPipeline();
                ExecuteStages();
                ExportResults();
                ProcessRapssFile();
            }
            catch
            {
                // Rethrows the original exception unchanged, so the caller sees the failing step
                // while the finally block still runs.
                throw;
            }
            finally
            {
                // Clearing here, after success or failure, means a later Process call never sees
                // arrays left from an earlier run, and isDirty returns to false.
                traRecords = null;
                anoRecords = null;
                rapssRecords = null;
                stayReferences = null;
                sequenceReferences = null;
                rpssRecords = null;
                outputRecords = null;
                isDirty = false;
            }
        }

        private void ProcessRecords()
        {
            var ranges = traRecords
                .GroupBy(GetTraEntryNumber)
                .Select(MaxSequenceByKey);

            // Each tra record is paired with the range for its own entry number, and IsSousSeqMax
            // keeps only the rows at that maximum.
            var exportRows = traRecords
                .Join(ranges, GetTraEntryNumberForMaximum, GetEntryNumber, PairWithRange)
                .Where(IsSousSeqMax)
                .Select(ToExportRow);

            // Join is an inner join, so an export row with no rapss record for its entry is
            // dropped, and a row matching several rapss records yields one pair for each match
            // before IsSequenceMatch filters them.
            var entries = exportRows
                .Join(rapssRecords, GetExportEntry, GetRapssEntryNumber, PairExportWithSummary)
                .Where(IsSequenceMatch)
                .Select(CreateEntryRecord);

            // ToArray runs the whole chain once. A null traRecords or rapssRecords makes the LINQ
            // operators throw ArgumentNullException at this point.
            stayReferences = entries.ToArray();
        }

        private void MatchEpisodes()
        {
            // One summary per distinct entry/sequence key, built from every rapss record sharing
            // that key.
            var groups = rapssRecords
                .GroupBy(MakeEntrySequenceKey)
                .Select(BuildGroupSummary);

            // Every rapss record is joined back to its group, and only the one that
            // IsLastSubSequenceOfSequence accepts passes.
            var summaries = rapssRecords
                .Join(groups, GetRapssEntryNumberForGroups, GetGroupEntryNumber, PairWithGroup)
                .Where(IsLastSubSequenceOfSequence)
                .Select(CreateSummaryRow);

            // Summary rows with no tra record for the same entry number drop out here.
            var subStays = summaries
                .Join(traRecords, GetDetailRowEntryNumber, GetTraEntryNumberForSequences, PairWithSubStay)
                .Where(IsSubStaySequenceMatch)
                .Select(CreateSubStayRecord);

            sequenceReferences = subStays.ToArray();
        }

        private void SortRecords()
        {
            // Pairs every tra record with each rapss record of the same entry number, and
            // IsStayMatch filters them.
            var exportRows = traRecords
                .Join(rapssRecords, GetTraEntryNumberForStays, GetRapssEntryNumberForStays, PairSubStayWithStay)
                .Where(IsStayMatch)
                .Select(CreateExportRow);

            // No filter follows this join, so every export row and ano record with equal keys
            // produces one record.
            var records = exportRows
                .Join(anoRecords, GetExportSequenceNumber, GetAnoStayNumber, CreatePatientStayRecord);

            // OrderBy is a stable sort, so records tied on both keys keep their join order.
            rpssRecords = records
                .OrderBy(GetStayEntrySequence)
                .ThenBy(GetStaySequenceKey)
                .ToArray();
        }
    }
}
