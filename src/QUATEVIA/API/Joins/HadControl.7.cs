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
			var _joinResult = firstSource
							  .Join(cacheFour, ReadSourceStatus, ReadTargetStatus, PairRecordsForRange)
							  .Where(IsFirstBatchChanged)
							  .Select(BuildEighthResultItem);

			// The query is lazy; the join, filter and projection run here, appending to the shared
			// output list.
			output.AddRange(_joinResult);
		}

		void JoinSecondPass()
		{
			// All passes read the same firstSource and append to one output, so rows appear in the
			// order the passes run.
			var _joinResult = firstSource
							  .Join(legRecords, ReadSourceFlag, ReadLookupNumber, PairRecordsForNumber)
							  .Where(IsLookupMatched)
							  .Select(BuildNinthResultItem);

			output.AddRange(_joinResult);
		}

		void JoinThirdPass()
		{
			var _joinResult = firstSource
							  .Join(legRecords, ReadSourceLevel, ReadLookupLevel, PairRecordsForLookupCheck)
							  .Where(IsLookupDateMatched)
							  .Select(BuildFirstMessage);

			output.AddRange(_joinResult);
		}

		void JoinFourthPass()
		{
			var _joinResult = firstSource
							  .Join(legRecords, GetSourceKey, GetFirstRecordKey, MakeFirstPair)
							  .Where(IsFirstMismatch)
							  .Select(BuildSecondMessage);

			output.AddRange(_joinResult);
		}

		void JoinFifthPass()
		{
			var _joinResult = firstSource
							  .Join(legRecords, GetSecondSourceKey, GetSecondRecordKey, MakeSecondPair)
							  .Where(IsSecondMismatch)
							  .Select(BuildThirdMessage);

			output.AddRange(_joinResult);
		}

		void JoinSixthPass()
		{
			var _joinResult = firstSource
							  .Join(legRecords, GetThirdSourceKey, GetThirdRecordKey, MakeThirdPair)
							  .Where(IsThirdMismatch)
							  .Select(BuildFourthMessage);

			output.AddRange(_joinResult);
		}
	}
}
