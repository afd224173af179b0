using System;
using System.Linq;
using Trailer = TrailerRecordLayout.TrailerRecord;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        /// <summary>
        /// Cached state is held as object, so each read must cast back to the type it was stored
        /// with; a wrong cast fails at run time.
        /// </summary>
        private object cachedRecords;
        private int recordCount;
        private int rowCount;
        private object cachedRows;
        private object cachedDetails;
        private object cachedLookups;
        private object cachedVisits;
        private object cachedItems;
        /// <summary>
        /// Flag that the caches have been filled.
        /// </summary>
        private bool isLoaded;
        private object traRecords;
        private object anoRecords;
        private object rapssRecords;
        private object sequenceReferences;
        private object stayReferences;
        private object rpssRecords;
        private object output;

        // Delegates cached on first use by the loads and the checks.
        private static Func<string, LegLine<string, string[]>> LegLineSelector;
        private static Func<string, Entries.BatchRecord> ToRecord;
        private static Func<string, Customers.SummaryRecord> AnoRecordSelector;
        private static Func<string, Records.ExtendedRecord> RapssRecordSelector;
        private static Func<Entries.BatchRecord, int> RecordGroupRank;
        private static Func<Records.ExtendedRecord, string> RowLabel;
        private static Func<Trailer, int> AdmissionWeight;
        private static Func<Ordering.FullRecord, int> CodeRecordKeySelector, AvqCheckStayKey, FirstSubSequenceStartCheckStayKey;
        private static Func<Trailer, Ordering.FullRecord, JoinedPair<Trailer, Ordering.FullRecord>> JoinResultSelector;
        private static Func<JoinedPair<Trailer, Ordering.FullRecord>, bool> HasMatchFilter;
        private static Func<JoinedPair<Trailer, Ordering.FullRecord>, Composite<int, int, string, string, string>> AdmissionGroupKey;
        private static Func<JoinedPair<Trailer, Ordering.FullRecord>, Trailer> AdmissionFromJoin;
        private static Func<IGrouping<Composite<int, int, string, string, string>, Trailer>, IGrouping<Composite<int, int, string, string, string>, Trailer>> AdmissionGroupPick;
        private static Func<IGrouping<Composite<int, int, string, string, string>, Trailer>, int> AdmissionGroupCount;
        private static Func<IGrouping<Composite<int, int, string, string, string>, Trailer>, string> AdmissionGroupLabel, AdmissionGroupName;
        private static Func<Trailer, string> AdmissionCode, AdmissionTitle;
        private static Func<Trailer, CodeBox<string>> AdmissionOption;
        private static Func<CodeBox<string>, string> AdmissionOptionValue;
        private static Func<Details.CompactRecord, int> AvqCheckReferenceKey, FirstSubSequenceStartCheckReferenceKey;
        private static Func<Ordering.FullRecord, Details.CompactRecord, JoinedPair<Ordering.FullRecord, Details.CompactRecord>> AvqCheckPair, FirstSubSequenceStartCheckPair;
        private static Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, bool> AvqCheckFilter, FirstSubSequenceStartCheckFilter;
        private static Func<JoinedPair<Ordering.FullRecord, Details.CompactRecord>, Trailer> AvqAnomaly, FirstSubSequenceStartAnomaly;
    }
}
