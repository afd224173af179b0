/*
 * Runs a batch pass and supplies the LINQ pieces its joins are built from. Process calls
 * CheckFiles, LoadData, RunChecks, WriteResults and WriteRapssCopy in that order, then nulls every
 * loaded collection and output and clears isLoaded, whatever happens. The two Append methods
 * inner-join rpssRecords with sequenceReferences on an int key, keep the pairs a filter delegate
 * accepts, and add one trailer record per kept pair to output. They therefore need that state in
 * place before Process clears it. The static helpers are key selectors, pair builders, filters and
 * mappers that match records on NO_SEJ and then narrow them by sub-sequence number.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
namespace QUATEVIA.API.Joins
{	public partial class HadControl : IHadController
	{
		/// <summary>
		/// Builds the pipeline from delegates held in fields, then appends the resulting trailer
		/// records to output. Each delegate is created from its method on first use and reused
		/// afterwards. If rpssRecords or sequenceReferences is null, Join throws
		/// ArgumentNullException before anything is added. The bare catch rethrows the same
		/// exception unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendAvqAnomalies()
		{	try 
			{	var sources = (IEnumerable<Ordering.FullRecord>)rpssRecords;
				var details = (IEnumerable<Details.CompactRecord>)sequenceReferences;
				// A null field means no delegate exists yet; once it is set, later calls skip the
				// allocation and pass the same instance to Join.
				if(AvqCheckStayKey == null)
				{	AvqCheckStayKey = new Func<Ordering.FullRecord, int>(GetAvqCheckStayKey); }
				Func<Ordering.FullRecord, int> sourceKey = AvqCheckStayKey;
				if(AvqCheckReferenceKey == null)
				{	AvqCheckReferenceKey = new Func<Details.CompactRecord, int>(GetAvqCheckReferenceKey); }
				Func<Details.CompactRecord, int> detailKey = AvqCheckReferenceKey;
				if(AvqCheckPair == null)
				{	AvqCheckPair = new Func<Ordering.FullRecord, Details.CompactRecord, JoinedPair<Ordering.FullRecord, Details.CompactRecord>>(PairForAvqCheck); }
				// Join hashes details by detailKey, then walks sources in order and yields a pair
				// for every detail with an equal key. A source whose key matches two details gives
				// two pairs, and one whose key matches none gives no pair and no message.
				IEnumerable<JoinedPair<Ordering.FullRecord, Details.CompactRecord>> joined = sources.Join(details, sourceKey, detailKey, AvqCheckPair);
				if(AvqCheckFilter == null)
				{	AvqCheckFilter = new Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, bool>(AvqDiffers); }
				// Where is lazy, so AvqCheckFilter runs once per pair only when the results are
				// enumerated.
				IEnumerable<JoinedPair<Ordering.FullRecord, Details.CompactRecord>> mismatches = joined.Where(AvqCheckFilter);
				if(AvqAnomaly == null)
				{	AvqAnomaly = new Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, TrailerRecordLayout.TrailerRecord>(CreateAvqAnomaly); }
				// None of the join, filter or mapping runs until AddRange below enumerates
				// messages. At run time output must be a non-null List of TrailerRecord, or the
				// cast or the call throws.
				IEnumerable<TrailerRecordLayout.TrailerRecord> messages = mismatches.Select(AvqAnomaly);
				((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(messages);
			}
			catch
			{	throw; }
		}


		/// <summary>
		/// Adds to output one message per stay and detail pair that shares the fifth key but fails
		/// the special-slot test. It reads the same rpssRecords and sequenceReferences as the first join.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendFirstSubSequenceStartAnomalies()
		{	try 
			{	var sources = (IEnumerable<Ordering.FullRecord>)rpssRecords;
				var details = (IEnumerable<Details.CompactRecord>)sequenceReferences;
				// Uses the same lazy caching as AppendAvqAnomalies but its own set of fields, so
				// the two checks never share a key selector, pair builder, filter or mapper.
				if(FirstSubSequenceStartCheckStayKey == null)
				{	FirstSubSequenceStartCheckStayKey = new Func<Ordering.FullRecord, int>(GetFirstSubSequenceStartCheckStayKey); }
				Func<Ordering.FullRecord, int> sourceKey = FirstSubSequenceStartCheckStayKey;
				if(FirstSubSequenceStartCheckReferenceKey == null)
				{	FirstSubSequenceStartCheckReferenceKey = new Func<Details.CompactRecord, int>(GetFirstSubSequenceStartCheckReferenceKey); }
				Func<Details.CompactRecord, int> detailKey = FirstSubSequenceStartCheckReferenceKey;
				if(FirstSubSequenceStartCheckPair == null)
				{	FirstSubSequenceStartCheckPair = new Func<Ordering.FullRecord, Details.CompactRecord, JoinedPair<Ordering.FullRecord, Details.CompactRecord>>(PairForFirstSubSequenceStartCheck); }
				// Output order follows rpssRecords, and within one stay it follows the order of
				// that stay's matching details in sequenceReferences.
				IEnumerable<JoinedPair<Ordering.FullRecord, Details.CompactRecord>> joined = sources.Join(details, sourceKey, detailKey, FirstSubSequenceStartCheckPair);
				if(FirstSubSequenceStartCheckFilter == null)
				{	FirstSubSequenceStartCheckFilter = new Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, bool>(FirstSubSequenceStartDiffers); }
				IEnumerable<JoinedPair<Ordering.FullRecord, Details.CompactRecord>> mismatches = joined.Where(FirstSubSequenceStartCheckFilter);
				if(FirstSubSequenceStartAnomaly == null)
				{	FirstSubSequenceStartAnomaly = new Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, TrailerRecordLayout.TrailerRecord>(CreateFirstSubSequenceStartAnomaly); }
				// Each surviving pair becomes exactly one trailer record, so the message count
				// equals the number of pairs FirstSubSequenceStartCheckFilter accepts.
				IEnumerable<TrailerRecordLayout.TrailerRecord> messages = mismatches.Select(FirstSubSequenceStartAnomaly);
				((List<TrailerRecordLayout.TrailerRecord>)output).AddRange(messages);
			}
			catch
			{	throw; }
		}


		/// <summary>
		/// Each step runs only if the previous ones returned normally. An exception skips the
		/// remaining steps and reaches the caller after the finally block has run.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Process()
		{	try 
			{	CheckFiles();
				LoadData();
				RunChecks();
				WriteResults();
				WriteRapssCopy();
			}
			catch
			{	throw; }
			finally 
			{	traRecords = null;
				// The reset runs on success and failure alike, so no collection from one run
				// survives into the next. A second Process call starts with isLoaded false and
				// nothing loaded, and the Append methods would see null inputs if called after
				// Process returns.
				anoRecords = null;
				rapssRecords = null;
				sequenceReferences = null;
				stayReferences = null;
				rpssRecords = null;
				isLoaded = false;
				output = null; }
		}

		/// <summary>
		/// Key selector that reads NO_SEJ from a sequence record; GetTraStayNumberForMaximum,
		/// GetTraStayNumberForSequences and GetTraStayNumberForStays return the same field.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetTraStayNumber(Entries.BatchRecord record)
		{	return record.NO_SEJ;
		}

		/// <summary>
		/// Reduces one NO_SEJ group to its key and maximum. For example, a group for NO_SEJ 12 with
		/// NO_SEQ_SOUSEQ values 1, 3 and 2 gives the pair (12, 3). TraSequenceKey is filled on
		/// first use and shared across calls.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static IntPair<int, int> BuildMaxSequenceGroup(System.Linq.IGrouping<int, Entries.BatchRecord> group)
		{	if(TraSequenceKey == null)
			{	TraSequenceKey = new Func<Entries.BatchRecord, int>(GetSubSequenceNumber); }
			// The cached selector picks NO_SEQ_SOUSEQ, so the pair holds the highest NO_SEQ_SOUSEQ for each
			// NO_SEJ key; Max throws on an empty group, but GroupBy never yields one.
			return new IntPair<int, int>(group.Key, group.Max(TraSequenceKey));
		}

		/// <summary>
		/// Returns NO_SEJ for a sequence record, the same key as GetTraStayNumber.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetTraStayNumberForMaximum(Entries.BatchRecord record)
		{	return record.NO_SEJ;
		}

		/// <summary>
		/// Reads the NO_SEJ half of a maximum pair, matching the key from
		/// GetTraStayNumberForMaximum so a record can be paired with its own group's maximum.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetMaximumStayNumber(IntPair<int, int> pair)
		{	return pair.NO_SEJ;
		}

		/// <summary>
		/// Pairs a sequence record with the maximum for its NO_SEJ so that MatchesMaxSequence can
		/// compare them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static JoinedPair<Entries.BatchRecord, IntPair<int, int>> PairWithMaxSequence(Entries.BatchRecord record, IntPair<int, int> maximum)
		{	return new JoinedPair<Entries.BatchRecord, IntPair<int, int>>(record, maximum);
		}

		/// <summary>
		/// Keeps only the sequence rows whose NO_SEQ_SOUSEQ equals their group's maximum, so each
		/// sequence key is left with its latest sub-sequence; ties on that maximum keep every tied
		/// row.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool MatchesMaxSequence(JoinedPair<Entries.BatchRecord, IntPair<int, int>> pair)
		{	return (pair.a.NO_SEQ_SOUSEQ == pair.b.NO_SEQ_SOUSEQ_MAX);
		}

		/// <summary>
		/// Copies ten fields of the sequence record into an ImportRow; the maximum side of the pair
		/// serves only for filtering and contributes nothing here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static ImportRow<string, int, int, string, DateTime, DateTime, string, DateTime, string, string> ToMergedRecord(JoinedPair<Entries.BatchRecord, IntPair<int, int>> pair)
		{	return new ImportRow <string,int,int,string,System.DateTime,System.DateTime,string,System.DateTime,string,string>((string)pair.a.NO_SEJ_HAD, pair.a.NO_SEJ, pair.a.NO_SEQ_SOUSEQ, (string)pair.a.IPP, pair.a.DAT_NAISS, pair.a.DAT_ENT, (string)pair.a.MODENT_PROV, pair.a.DAT_SOR, (string)pair.a.MODSOR_DEST, (string)pair.a.DER_SOUS_SEQ);
		}

		/// <summary>
		/// Reads NO_SEJ from a merged row so it can be matched to extended records by stay.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetMergedRecordStayNumber(ImportRow<string, int, int, string, DateTime, DateTime, string, DateTime, string, string> row)
		{	return row.NO_SEJ;
		}

		/// <summary>
		/// Reads NO_SEJ from an extended record; GetRapssStayNumberForSequences and
		/// GetRapssStayNumberForStays return the same field.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetRapssStayNumber(Records.ExtendedRecord record)
		{	return record.NO_SEJ;
		}

		/// <summary>
		/// Pairs a merged row with an extended record of the same stay, ready for
		/// MatchesMergedSequence and MapToExportRow.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static JoinedPair<ImportRow<string, int, int, string, DateTime, DateTime, string, DateTime, string, string>, Records.ExtendedRecord> PairMergedWithSubStay(ImportRow<string, int, int, string, DateTime, DateTime, string, DateTime, string, string> row, Records.ExtendedRecord record)
		{	return new JoinedPair <ImportRow<string,int,int,string,System.DateTime,System.DateTime,string,System.DateTime,string,string>,Records.ExtendedRecord>(row, record);
		}

		/// <summary>
		/// Drops a merged row unless its sub-sequence number equals the joined record's NO_SEQ_SOUSEQ; a
		/// NO_SEJ match alone is not enough.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool MatchesMergedSequence(JoinedPair<ImportRow<string, int, int, string, DateTime, DateTime, string, DateTime, string, string>, Records.ExtendedRecord> pair)
		{	return (pair.a.NO_SEQ_SOUSEQ == pair.b.NO_SEQ_SOUSEQ);
		}

		/// <summary>
		/// Fills an export row: the stay and sequence fields come from the merged row, and only
		/// SEXE comes from the sub-stay record.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Keys.LineRecord MapToExportRow(JoinedPair<ImportRow<string, int, int, string, DateTime, DateTime, string, DateTime, string, string>, Records.ExtendedRecord> pair)
		{	Keys.LineRecord line;
					// A new LineRecord is made per pair, so export rows never share a LineRecord
					// instance.
					line = new Keys.LineRecord();
					line.NO_SEJ_HAD = pair.a.NO_SEJ_HAD;
					line.NO_SEJ = pair.a.NO_SEJ;
					line.NO_SEQ_SOUSEQ = pair.a.NO_SEQ_SOUSEQ;
					line.IPP = pair.a.IPP;
					line.SEXE = pair.b.SEXE;
					line.DAT_NAISS = pair.a.DAT_NAISS;
					line.DAT_ENT = pair.a.DAT_ENT;
					line.MODENT_PROV = pair.a.MODENT_PROV;
					line.DAT_SOR = pair.a.DAT_SOR;
					line.MODSOR_DEST = pair.a.MODSOR_DEST;
					line.DER_SOUS_SEQ = pair.a.DER_SOUS_SEQ;
			return line;
		}

		/// <summary>
		/// Value selector for the maximum in BuildMaxSequenceGroup, cached in TraSequenceKey.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetSubSequenceNumber(Entries.BatchRecord record)
		{	return record.NO_SEQ_SOUSEQ;
		}

		/// <summary>
		/// Builds the composite grouping value from NO_SEJ and NO_SEQ, so sub-sequences are ranked
		/// within one sequence of one stay rather than across the whole stay.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static GroupKey2<int, string> ToKeyPair(Records.ExtendedRecord record)
		{	return new GroupKey2 <int,string>(record.NO_SEJ, (string)record.NO_SEQ);
		}

		/// <summary>
		/// Turns one NO_SEJ and NO_SEQ group into a row holding both key parts and the largest
		/// NO_SOUS_SEQ. For example, key (7, "A") with values "01" and "03" gives (7, "A", "03").
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static GroupRow<int, string, string> BuildMaxTextGroup(System.Linq.IGrouping<GroupKey2<int, string>, Records.ExtendedRecord> group)
		{	if(RapssSubSequence == null)
			{	RapssSubSequence = new Func<Records.ExtendedRecord, string>(GetRapssSubSequence); }
			// The maximum here is ordinal string comparison on NO_SOUS_SEQ, not numeric: "9" beats
			// "10", so zero-padded values are needed for the largest to be the latest.
			return new GroupRow <int,string,string>(group.Key.NO_SEJ, group.Key.NO_SEQ, group.Max(RapssSubSequence));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetRapssStayNumberForSequences(Records.ExtendedRecord record)
		{	return record.NO_SEJ;
		}

		/// <summary>
		/// Reads NO_SEJ from a group row so an extended record is matched to every group of its
		/// stay; MatchesGroupBounds then narrows the match by NO_SEQ.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetGroupStayNumber(GroupRow<int, string, string> row)
		{	return row.NO_SEJ;
		}

		/// <summary>
		/// Pairs an extended record with one group row of the same stay. A stay with three NO_SEQ
		/// groups gives three pairs per record, and only a pair whose group carries the record's
		/// own NO_SEQ can pass the filter.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static JoinedPair<Records.ExtendedRecord, GroupRow<int, string, string>> PairWithGroup(Records.ExtendedRecord record, GroupRow<int, string, string> row)
		{	return new JoinedPair <Records.ExtendedRecord,GroupRow<int,string,string>>(record, row);
		}

		/// <summary>
		/// Both NO_SEQ and NO_SOUS_SEQ must equal the group's values, so a record survives only if it
		/// carries the largest NO_SOUS_SEQ within its own NO_SEJ and NO_SEQ pair.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool MatchesGroupBounds(JoinedPair<Records.ExtendedRecord, GroupRow<int, string, string>> pair)
		{	return ((string)pair.a.NO_SEQ == pair.b.NO_SEQ && (string)pair.a.NO_SOUS_SEQ == pair.b.SOUSEQ_MAX);
		}

		/// <summary>
		/// Narrows an extended record to the eight fields a detail row carries; the group row is
		/// dropped at this step.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static DetailRow<int, string, int, string, string, string, string, string> ToWideRecord(JoinedPair<Records.ExtendedRecord, GroupRow<int, string, string>> pair)
		{	return new DetailRow <int,string,int,string,string,string,string,string>(pair.a.NO_SEJ, (string)pair.a.NO_SEQ, pair.a.NO_SEQ_SOUSEQ, (string)pair.a.MPP, (string)pair.a.MPA, (string)pair.a.IK, (string)pair.a.AVQ, (string)pair.a.DP);
		}

		/// <summary>
		/// Reads NO_SEJ from a detail row so it can be matched to sequence records by stay.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetDetailRowStayNumber(DetailRow<int, string, int, string, string, string, string, string> row)
		{	return row.NO_SEJ;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetTraStayNumberForSequences(Entries.BatchRecord record)
		{	return record.NO_SEJ;
		}

		/// <summary>
		/// Pairs a detail row with a sequence record of the same stay for MatchesWideSequence.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static JoinedPair<DetailRow<int, string, int, string, string, string, string, string>, Entries.BatchRecord> PairWideWithSequence(DetailRow<int, string, int, string, string, string, string, string> row, Entries.BatchRecord record)
		{	return new JoinedPair <DetailRow<int,string,int,string,string,string,string,string>,Entries.BatchRecord>(row, record);
		}

		/// <summary>
		/// A detail row is kept only when its sub-sequence number equals the sequence record's
		/// NO_SEQ_SOUSEQ.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool MatchesWideSequence(JoinedPair<DetailRow<int, string, int, string, string, string, string, string>, Entries.BatchRecord> pair)
		{	return (pair.a.NO_SEQ_SOUSEQ == pair.b.NO_SEQ_SOUSEQ);
		}

		/// <summary>
		/// Only the two sequence dates come from the sequence record; every other field comes from
		/// the detail row.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Details.CompactRecord MapToSequenceRow(JoinedPair<DetailRow<int, string, int, string, string, string, string, string>, Entries.BatchRecord> pair)
		{	Details.CompactRecord row;
					row = new Details.CompactRecord();
					row.NO_SEJ = pair.a.NO_SEJ;
					row.NO_SEQ = pair.a.NO_SEQ;
					row.NO_SEQ_SOUSEQ = pair.a.NO_SEQ_SOUSEQ;
					row.DAT_DEB_SEQ = pair.b.DAT_DEB_SEQ;
					row.DAT_FIN_SEQ = pair.b.DAT_FIN_SEQ;
					row.MPP = pair.a.MPP;
					row.MPA = pair.a.MPA;
					row.IK = pair.a.IK;
					row.AVQ = pair.a.AVQ;
					row.DP = pair.a.DP;
			return row;
		}

		/// <summary>
		/// Selector for BuildMaxTextGroup, cached in RapssSubSequence. It yields NO_SOUS_SEQ as a
		/// string, so the maximum is found by text comparison.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetRapssSubSequence(Records.ExtendedRecord record)
		{	return (string)record.NO_SOUS_SEQ;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetTraStayNumberForStays(Entries.BatchRecord record)
		{	return record.NO_SEJ;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetRapssStayNumberForStays(Records.ExtendedRecord record)
		{	return record.NO_SEJ;
		}

		/// <summary>
		/// Pairs a sequence record with an extended record that shares its NO_SEJ, ready for
		/// MatchesRecordStart and ToJoinedRecord.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static JoinedPair<Entries.BatchRecord, Records.ExtendedRecord> PairSequenceWithRecord(Entries.BatchRecord sequence, Records.ExtendedRecord record)
		{	return new JoinedPair <Entries.BatchRecord,Records.ExtendedRecord>(sequence, record);
		}

		/// <summary>
		/// NO_SEJ has already matched by the join key; this also requires the NO_SEQ_SOUSEQ on both sides
		/// to agree.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool MatchesRecordStart(JoinedPair<Entries.BatchRecord, Records.ExtendedRecord> pair)
		{	return (pair.a.NO_SEQ_SOUSEQ == pair.b.NO_SEQ_SOUSEQ);
		}

		/// <summary>
		/// The result mixes sources: SEXE and the last five text fields come from the extended
		/// record, and the rest from the sequence record.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static FullRecord<string, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> ToJoinedRecord(JoinedPair<Entries.BatchRecord, Records.ExtendedRecord> pair)
		{	return new FullRecord <string,int,string,string,int,string,string,System.DateTime,System.DateTime,string,System.DateTime,string,System.DateTime,System.DateTime,System.DateTime,System.DateTime,string,string,string,string,string,string>((string)pair.a.NO_SEJ_HAD, pair.a.NO_SEJ, (string)pair.a.NO_SEQ, (string)pair.a.NO_SOUS_SEQ, pair.a.NO_SEQ_SOUSEQ, (string)pair.a.IPP, (string)pair.b.SEXE, pair.a.DAT_NAISS, pair.a.DAT_ENT, (string)pair.a.MODENT_PROV, pair.a.DAT_SOR, (string)pair.a.MODSOR_DEST, pair.a.DAT_DEB_SEQ, pair.a.DAT_FIN_SEQ, pair.a.DAT_DEB_SOUS_SEQ, pair.a.DAT_FIN_SOUS_SEQ, (string)pair.a.DER_SOUS_SEQ, (string)pair.b.MPP, (string)pair.b.MPA, (string)pair.b.IK, (string)pair.b.AVQ, (string)pair.b.DP);
		}

		/// <summary>
		/// Reads NO_SEJ from a joined record, the value that summary records are compared against.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetJoinedRecordStayNumber(FullRecord<string, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> record)
		{	return record.NO_SEJ;
		}

		/// <summary>
		/// Key for summary records. It is taken from NOSEQ_SEJ_ENT rather than a NO_SEJ field and
		/// fills the NO_SEJ role on the summary side.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetAnoStayNumber(Customers.SummaryRecord summary)
		{	return summary.NOSEQ_SEJ_ENT;
		}

		/// <summary>
		/// Copies all twenty-two joined fields into an Ordering.FullRecord under different names,
		/// such as NO_SEJ into Count and NO_SEQ_SOUSEQ into Checksum. It then adds three fields
		/// from the summary.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Ordering.FullRecord MapToStayRecord(FullRecord<string, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> joined, Customers.SummaryRecord summary)
		{	Ordering.FullRecord stay;
					stay = new Ordering.FullRecord();
					stay.Header = joined.NO_SEJ_HAD;
					stay.Count = joined.NO_SEJ;
					stay.Reference = joined.NO_SEQ;
					stay.Code = joined.NO_SOUS_SEQ;
					stay.Checksum = joined.NO_SEQ_SOUSEQ;
					stay.Label = joined.IPP;
					stay.Tag = joined.SEXE;
					stay.BeginDate = joined.DAT_NAISS;
					stay.EndDate = joined.DAT_ENT;
					stay.Status = joined.MODENT_PROV;
					stay.ReviewDate = joined.DAT_SOR;
					stay.Suffix = joined.MODSOR_DEST;
					stay.OpeningDate = joined.DAT_DEB_SEQ;
					stay.ClosingDate = joined.DAT_FIN_SEQ;
					stay.ProcessedDate = joined.DAT_DEB_SOUS_SEQ;
					stay.ValidTo = joined.DAT_FIN_SOUS_SEQ;
					stay.Category = joined.DER_SOUS_SEQ;
					stay.Amount = joined.MPP;
					stay.Quantity = joined.MPA;
					stay.Description = joined.IK;
					stay.Flag = joined.AVQ;
					stay.Remark = joined.DP;
					// The last three fields come from the summary: NOPAT, DELAI and CODRET go into
					// Comment, Version and Extra.
					stay.Comment = summary.NOPAT;
					stay.Version = summary.DELAI;
					stay.Extra = summary.CODRET;
			return stay;
		}

		/// <summary>
		/// Returns Count, which MapToStayRecord fills from NO_SEJ, so this is the stay number under
		/// its new name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int GetStayCode(Ordering.FullRecord stay)
		{	return stay.Count;
		}
	}
}
