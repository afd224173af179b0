/*
 * Holds HadControl's state: per-instance caches of the loaded file records, counts, a loaded flag
 * and the output, plus static delegates that serve every instance. The loads fill the caches. The
 * checks read them and append anomalies to output. The delegates carry the parsing, key, pairing,
 * filter and projection steps that those joins share.
 */
using System;
using System.Linq;
using Trailer = TrailerRecordLayout.TrailerRecord;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        private object cachedRecords;
        private int recordCount;
        private int rowCount;
        private object cachedRows;
        private object cachedDetails;
        private object cachedLookups;
        private object cachedVisits;
        private object cachedItems;
        private bool isLoaded;
        /// <summary>
        /// The tests read and set rpssRecords, stayReferences, sequenceReferences and output by
        /// name, as FullRecord[], LineRecord[], CompactRecord[] and List&lt;TrailerRecord&gt;.
        /// Renaming these fields or storing other types in them breaks those tests.
        /// </summary>
        private object traRecords;
        private object anoRecords;
        private object rapssRecords;
        private object sequenceReferences;
        private object stayReferences;
        private object rpssRecords;
        private object output;

        // Delegates cached on first use by the loads and the checks.
        private static Func<string, LegLine<string, string[]>> LegLineSelector;
        /// <summary>
        /// Because these delegates are static, every HadControl instance shares them, so a delegate
        /// that captured one instance's fields would use that instance's state in all later
        /// instances.
        /// </summary>
        private static Func<string, Entries.BatchRecord> TraLineParser;
        private static Func<string, Customers.SummaryRecord> AnoRecordSelector;
        private static Func<string, Records.ExtendedRecord> RapssRecordSelector;
        private static Func<Entries.BatchRecord, int> TraSequenceKey;
        private static Func<Records.ExtendedRecord, string> RapssSubSequence;
        private static Func<Trailer, int> LineStayNumber;
        private static Func<Ordering.FullRecord, int> RecordStayNumber, AvqCheckStayKey, FirstSubSequenceStartCheckStayKey;
        /// <summary>
        /// Result lines are paired with their record, filtered to matching sequence keys, grouped
        /// under a Composite of int, int and three strings, and projected back to Trailer lines.
        /// Because Composite is a record, equal keys fall into one group.
        /// </summary>
        private static Func<Trailer, Ordering.FullRecord, JoinedPair<Trailer, Ordering.FullRecord>> LineRecordPair;
        private static Func<JoinedPair<Trailer, Ordering.FullRecord>, bool> SameSequenceKeyFilter;
        private static Func<JoinedPair<Trailer, Ordering.FullRecord>, Composite<int, int, string, string, string>> ResultGroupKey;
        private static Func<JoinedPair<Trailer, Ordering.FullRecord>, Trailer> ResultLine;
        private static Func<IGrouping<Composite<int, int, string, string, string>, Trailer>, IGrouping<Composite<int, int, string, string, string>, Trailer>> ResultGroup;
        private static Func<IGrouping<Composite<int, int, string, string, string>, Trailer>, int> ResultGroupStayNumber;
        private static Func<IGrouping<Composite<int, int, string, string, string>, Trailer>, string> ResultGroupSequence, ResultGroupSubSequence;
        /// <summary>
        /// An error code can be wrapped in a CodeBox and read back out, and because CodeBox is a
        /// record, two boxes holding the same code compare equal.
        /// </summary>
        private static Func<Trailer, string> ResultErrorCode, LogErrorCode;
        private static Func<Trailer, CodeBox<string>> BoxedErrorCode;
        private static Func<CodeBox<string>, string> BoxedErrorCodeValue;
        /// <summary>
        /// The AVQ and first sub-sequence start checks each join a FullRecord to a CompactRecord on
        /// an int key taken from each side. They keep the pairs their filter selects and turn each
        /// one into a Trailer anomaly.
        /// </summary>
        private static Func<Details.CompactRecord, int> AvqCheckReferenceKey, FirstSubSequenceStartCheckReferenceKey;
        private static Func<Ordering.FullRecord, Details.CompactRecord, JoinedPair<Ordering.FullRecord, Details.CompactRecord>> AvqCheckPair, FirstSubSequenceStartCheckPair;
        private static Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, bool> AvqCheckFilter, FirstSubSequenceStartCheckFilter;
        private static Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, Trailer> AvqAnomaly, FirstSubSequenceStartAnomaly;
    }
}
