/*
 * Six checks append a trailer record to output for each matched pair of an rpssRecords entry and a
 * stayReferences entry that the check's filter keeps. Each check runs the same steps: cast the
 * shared fields to their array and list types, inner-join them on a check-specific key pair,
 * filter the combined pairs, then map each kept pair to a TrailerRecord. The call order of the
 * checks sets the order of the lines in output.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        /// <summary>
        /// Each of these checks appends to output without clearing it, so calling one twice
        /// adds its lines twice.
        /// </summary>
        private void AppendEntryDateAnomalies()
        {
            // Inner join: a rpssRecords record with no stayReferences record of equal key yields no
            // line, and a key repeated on both sides yields one pair per combination, in
            // rpssRecords order.
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetEntryDateCheckStayKey, GetEntryDateCheckReferenceKey, PairForEntryDateCheck)
                .Where(EntryDateDiffers)
                .Select(CreateEntryDateAnomaly);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void AppendEntryModeAnomalies()
        {
            // Each cast throws InvalidCastException if its field holds another runtime type, such
            // as a List instead of an array. Join is deferred, but AddRange enumerates it at once,
            // so both fields are read while this method runs.
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetEntryModeCheckStayKey, GetEntryModeCheckReferenceKey, PairForEntryModeCheck)
                .Where(EntryModeDiffers)
                .Select(CreateEntryModeAnomaly);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void AppendExitDateAnomalies()
        {
            // Join reads stayReferences in full into a lookup before it streams rpssRecords.
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetExitDateCheckStayKey, GetExitDateCheckReferenceKey, PairForExitDateCheck)
                .Where(ExitDateDiffers)
                .Select(CreateExitDateAnomaly);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void AppendExitModeAnomalies()
        {
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetExitModeCheckStayKey, GetExitModeCheckReferenceKey, PairForExitModeCheck)
                .Where(ExitModeDiffers)
                .Select(CreateExitModeAnomaly);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void AppendLastSubSequenceAnomalies()
        {
            // A pair matches only when both key selectors return values that are equal under the
            // default equality comparer, because no custom comparer is passed.
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetLastSubSequenceCheckStayKey, GetLastSubSequenceCheckReferenceKey, PairForLastSubSequenceCheck)
                .Where(LastSubSequenceDiffers)
                .Select(CreateLastSubSequenceAnomaly);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void AppendEarlierSubSequenceEndAnomalies()
        {
            // When no pair passes the filter, nothing is added and output stays unchanged.
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetEarlierSubSequenceEndCheckStayKey, GetEarlierSubSequenceEndCheckReferenceKey, PairForEarlierSubSequenceEndCheck)
                .Where(EarlierSubSequenceEndsOnExitDate)
                .Select(CreateEarlierSubSequenceEndAnomaly);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }
    }
}
