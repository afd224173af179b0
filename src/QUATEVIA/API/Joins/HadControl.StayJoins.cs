using System.Collections.Generic;
using System.Linq;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        /// <summary>
        /// Each JoinAndCollect method appends to output without clearing it, so calling one twice
        /// adds its lines twice.
        /// </summary>
        private void JoinAndCollectA()
        {
            // Inner join: a rpssRecords record with no stayReferences record of equal key yields no
            // line, and a key repeated on both sides yields one pair per combination, in
            // rpssRecords order.
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetRecordOrder, GetCompareOrder, PairByOrder)
                .Where(DiffersByStatus)
                .Select(CreateStatusLineFourth);

            // The query is deferred, so the join, filter and result lines all run here, reading
            // the sources as they are at this call.
            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void JoinAndCollectB()
        {
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetRecordSequence, GetCompareSequence, PairBySequence)
                .Where(DiffersByLabel)
                .Select(CreateStatusLineFifth);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void JoinAndCollectC()
        {
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetRecordPosition, GetComparePosition, NewRecordPair)
                .Where(HasValidEndDate)
                .Select(BuildFirstResultItem);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void JoinAndCollectD()
        {
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, GetSourceNumber, GetTargetNumber, PairRecordsForSearch)
                .Where(HasDestinationChanged)
                .Select(BuildSecondResultItem);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void JoinAndCollectE()
        {
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, ReadSourceCount, ReadTargetCount, PairRecordsForMatch)
                .Where(IsFlaggedAndMismatched)
                .Select(BuildThirdResultItem);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }

        private void JoinAndCollectF()
        {
            var p = ((Ordering.FullRecord[])rpssRecords)
                .Join((Keys.LineRecord[])stayReferences, ReadSourceTotal, ReadTargetTotal, PairRecordsForCheck)
                .Where(IsPendingMatchedDate)
                .Select(BuildFourthResultItem);

            ((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(p);
        }
    }
}
