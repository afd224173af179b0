/*
 * Each method compares the records in rpssRecords against reference rows and appends a
 * TrailerRecord for every matched pair that fails one check. It does so with an inner join on that
 * check's key selectors, a predicate filter and a mapping step. All of them share rpssRecords and
 * the output list, and each check reads sequenceReferences except the first-sequence check.
 */
using System.Collections.Generic;
using System.Linq;


namespace QUATEVIA.API.Joins 
{
    public partial class HadControl: IHadController
    {
		void AppendFirstSequenceStartAnomalies()
		{
			// This pass alone joins against stayReferences. A record without a matching reference
			// key, or with a null key, yields nothing. A key matched by two references yields two
			// pairs.
			var anomalies = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Keys.LineRecord[])stayReferences, GetFirstSequenceStartCheckStayKey, GetFirstSequenceStartCheckReferenceKey, PairForFirstSequenceStartCheck)
							  .Where(FirstSequenceStartDiffersFromEntryDate)
							  .Select(CreateFirstSequenceStartAnomaly);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(anomalies);
		}

		void AppendSequenceStartAnomalies()
		{
			// All passes read the same rpssRecords and append to one output, so rows appear in the
			// order the passes run.
			var anomalies = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetSequenceStartCheckStayKey, GetSequenceStartCheckReferenceKey, PairForSequenceStartCheck)
							  .Where(SequenceStartDiffers)
							  .Select(CreateSequenceStartAnomaly);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(anomalies);
		}

		void AppendSequenceEndAnomalies()
		{
			// Join is deferred, so AddRange runs the whole join and filter once. The added rows
			// follow rpssRecords order.
			var anomalies = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetSequenceEndCheckStayKey, GetSequenceEndCheckReferenceKey, PairForSequenceEndCheck)
							  .Where(SequenceEndDiffers)
							  .Select(CreateSequenceEndAnomaly);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(anomalies);
		}

		void AppendMppAnomalies()
		{
			var anomalies = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetMppCheckStayKey, GetMppCheckReferenceKey, PairForMppCheck)
							  .Where(MppDiffers)
							  .Select(CreateMppAnomaly);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(anomalies);
		}

		void AppendMpaAnomalies()
		{
			var anomalies = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetMpaCheckStayKey, GetMpaCheckReferenceKey, PairForMpaCheck)
							  .Where(MpaDiffers)
							  .Select(CreateMpaAnomaly);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(anomalies);
		}

		void AppendIkAnomalies()
		{
			// If a field holds another array type, its cast throws InvalidCastException before
			// anything is appended.
			var anomalies = ((Ordering.FullRecord[])rpssRecords)
							  .Join((Details.CompactRecord[])sequenceReferences, GetIkCheckStayKey, GetIkCheckReferenceKey, PairForIkCheck)
							  .Where(IkDiffers)
							  .Select(CreateIkAnomaly);

			((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(anomalies);
		}
	}
}
