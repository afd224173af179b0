using System.Collections.Generic;
using System.Linq;


namespace QUATEVIA.API.Joins 
{
    public partial class HadControl: IHadController
    {
		void JoinFirstPass()
		{
			// Inner join on equal keys: a source record with no matching key in the reference list
			// yields no row, and one matching several entries yields one pair per match.
			var _joinResult = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Keys.LineRecord[])stayReferences, ReadSourceStatus, ReadTargetStatus, PairRecordsForRange)
							  .Where(IsFirstBatchChanged)
							  .Select(BuildEighthResultItem);

			// The query is lazy; the join, filter and projection run here, appending to the shared
			// output list.
			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(_joinResult);
		}

		void JoinSecondPass()
		{
			// All passes read the same rpssRecords and append to one output, so rows appear in the
			// order the passes run.
			var _joinResult = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, ReadSourceFlag, ReadLookupNumber, PairRecordsForNumber)
							  .Where(IsLookupMatched)
							  .Select(BuildNinthResultItem);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(_joinResult);
		}

		void JoinThirdPass()
		{
			var _joinResult = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, ReadSourceLevel, ReadLookupLevel, PairRecordsForLookupCheck)
							  .Where(IsLookupDateMatched)
							  .Select(BuildFirstMessage);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(_joinResult);
		}

		void JoinFourthPass()
		{
			var _joinResult = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetSourceKey, GetFirstRecordKey, MakeFirstPair)
							  .Where(IsFirstMismatch)
							  .Select(BuildSecondMessage);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(_joinResult);
		}

		void JoinFifthPass()
		{
			var _joinResult = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetSecondSourceKey, GetSecondRecordKey, MakeSecondPair)
							  .Where(IsSecondMismatch)
							  .Select(BuildThirdMessage);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(_joinResult);
		}

		void JoinSixthPass()
		{
			var _joinResult = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetThirdSourceKey, GetThirdRecordKey, MakeThirdPair)
							  .Where(IsThirdMismatch)
							  .Select(BuildFourthMessage);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(_joinResult);
		}
	}
}
