/*
 * Checks stay records against reference records field by field and appends one anomaly entry per
 * mismatch to the shared output list. Each of the six methods runs the same pipeline: it joins
 * rpssRecords with stayReferences by key into JoinedPair values, keeps the pairs whose compared
 * values differ, and converts each kept pair into an anomaly. All of them read the same two inputs
 * and write to the same outputRecords, so a caller sees entries from earlier calls ahead of those
 * from later ones. The delegates for each step live in fields that are filled on first use and
 * reused after that.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Accounts;
using Finance;
using Inner;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Not inlined, so this step keeps its own stack frame. It is one of six parallel steps
        /// that differ only in the filter and conversion used.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendSexAnomalies()
        {
            // Each delegate field is set only while it is null, so the first call converts the
            // method group once and later calls reuse that instance; a non-null value already in
            // the field is used as is.
            if (sexCheckStayKey == null)
                sexCheckStayKey = GetSexCheckStayKey;
            if (sexCheckReferenceKey == null)
                sexCheckReferenceKey = GetSexCheckReferenceKey;
            if (sexCheckPair == null)
                sexCheckPair = PairForSexCheck;

            // Only records whose stay key equals a reference key produce a pair, and one key
            // matching several references gives one pair per match. For example, three records of
            // which two find one reference each give two pairs.
            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    sexCheckStayKey, sexCheckReferenceKey, sexCheckPair);

            // The filter and the converter are filled lazily in the same way as the key selectors,
            // just before the step that first needs them.
            if (sexCheckFilter == null)
                sexCheckFilter = SexDiffers;
            // Keeps only the pairs that fail the sex check; with the two pairs above and one
            // differing sex, one pair goes on.
            var failingPairs = joinedPairs.Where(sexCheckFilter);

            if (sexAnomaly == null)
                sexAnomaly = CreateSexAnomaly;
            // Each failing pair becomes exactly one anomaly, so the count appended equals the
            // count of failing pairs.
            var anomalies = failingPairs.Select(sexAnomaly);

            // Where and Select are deferred, so the join, the filter and the conversion all run
            // while AddRange enumerates. The new entries land after everything already in the
            // list.
            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline as AppendSexAnomalies, for the entry date.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendEntryDateAnomalies()
        {
            // Uses its own set of cached delegates, so the entry-date check can use keys and a
            // pairing that differ from the sex check.
            if (entryDateCheckStayKey == null)
                entryDateCheckStayKey = GetEntryDateCheckStayKey;
            if (entryDateCheckReferenceKey == null)
                entryDateCheckReferenceKey = GetEntryDateCheckReferenceKey;
            if (entryDateCheckPair == null)
                entryDateCheckPair = PairForEntryDateCheck;

            // Joins the same two inputs again, so each check sees every record regardless of what
            // the other checks found.
            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    entryDateCheckStayKey, entryDateCheckReferenceKey, entryDateCheckPair);

            if (entryDateCheckFilter == null)
                entryDateCheckFilter = EntryDateDiffers;
            // A pair that fails both this check and the sex check gives one entry from each
            // method.
            var failingPairs = joinedPairs.Where(entryDateCheckFilter);

            if (entryDateAnomaly == null)
                entryDateAnomaly = CreateEntryDateAnomaly;
            var anomalies = failingPairs.Select(entryDateAnomaly);

            // Appends after the entries already in the list, in the order the pairs come out of
            // the join.
            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, for the entry mode.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendEntryModeAnomalies()
        {
            // Fills the entry-mode delegates on first use, following the same rule as the other
            // checks.
            if (entryModeCheckStayKey == null)
                entryModeCheckStayKey = GetEntryModeCheckStayKey;
            if (entryModeCheckReferenceKey == null)
                entryModeCheckReferenceKey = GetEntryModeCheckReferenceKey;
            if (entryModeCheckPair == null)
                entryModeCheckPair = PairForEntryModeCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    entryModeCheckStayKey, entryModeCheckReferenceKey, entryModeCheckPair);

            if (entryModeCheckFilter == null)
                entryModeCheckFilter = EntryModeDiffers;
            // Only pairs whose entry modes differ go on to become anomalies.
            var failingPairs = joinedPairs.Where(entryModeCheckFilter);

            if (entryModeAnomaly == null)
                entryModeAnomaly = CreateEntryModeAnomaly;
            var anomalies = failingPairs.Select(entryModeAnomaly);

            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, for the exit date.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendExitDateAnomalies()
        {
            // Fills the exit-date delegates on first use; the join, filter and append that follow
            // work as in the checks above.
            if (exitDateCheckStayKey == null)
                exitDateCheckStayKey = GetExitDateCheckStayKey;
            if (exitDateCheckReferenceKey == null)
                exitDateCheckReferenceKey = GetExitDateCheckReferenceKey;
            if (exitDateCheckPair == null)
                exitDateCheckPair = PairForExitDateCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    exitDateCheckStayKey, exitDateCheckReferenceKey, exitDateCheckPair);

            if (exitDateCheckFilter == null)
                exitDateCheckFilter = ExitDateDiffers;
            var failingPairs = joinedPairs.Where(exitDateCheckFilter);

            if (exitDateAnomaly == null)
                exitDateAnomaly = CreateExitDateAnomaly;
            var anomalies = failingPairs.Select(exitDateAnomaly);

            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, for the exit mode.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendExitModeAnomalies()
        {
            // Fills the exit-mode delegates on first use; nothing is evaluated until AddRange
            // below enumerates the query.
            if (exitModeCheckStayKey == null)
                exitModeCheckStayKey = GetExitModeCheckStayKey;
            if (exitModeCheckReferenceKey == null)
                exitModeCheckReferenceKey = GetExitModeCheckReferenceKey;
            if (exitModeCheckPair == null)
                exitModeCheckPair = PairForExitModeCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    exitModeCheckStayKey, exitModeCheckReferenceKey, exitModeCheckPair);

            if (exitModeCheckFilter == null)
                exitModeCheckFilter = ExitModeDiffers;
            var failingPairs = joinedPairs.Where(exitModeCheckFilter);

            if (exitModeAnomaly == null)
                exitModeAnomaly = CreateExitModeAnomaly;
            var anomalies = failingPairs.Select(exitModeAnomaly);

            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, for the start of the first sequence. The order in which the six steps run
        /// decides where each group of entries sits in the output list.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendFirstSequenceStartAnomalies()
        {
            // The keys and pairing used for the first-sequence check come from their own cached
            // delegates, like those of the other five checks.
            if (firstSequenceStartCheckStayKey == null)
                firstSequenceStartCheckStayKey = GetFirstSequenceStartCheckStayKey;
            if (firstSequenceStartCheckReferenceKey == null)
                firstSequenceStartCheckReferenceKey = GetFirstSequenceStartCheckReferenceKey;
            if (firstSequenceStartCheckPair == null)
                firstSequenceStartCheckPair = PairForFirstSequenceStartCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    firstSequenceStartCheckStayKey, firstSequenceStartCheckReferenceKey, firstSequenceStartCheckPair);

            // This filter compares the start of the first sequence with the entry date, not with a
            // second copy of the same field.
            if (firstSequenceStartCheckFilter == null)
                firstSequenceStartCheckFilter = FirstSequenceStartDiffersFromEntryDate;
            var failingPairs = joinedPairs.Where(firstSequenceStartCheckFilter);

            if (firstSequenceStartAnomaly == null)
                firstSequenceStartAnomaly = CreateFirstSequenceStartAnomaly;
            var anomalies = failingPairs.Select(firstSequenceStartAnomaly);

            // Appending enumerates the join once more, so the inputs must not change while this
            // runs.
            outputRecords
                .AddRange(anomalies);
        }
    }
}
