using System.Linq;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {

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
        /// Builds the export entries: per sequence key only the record carrying the highest
        /// sub-sequence is kept, then it is paired with the summary record whose sequence matches;
        /// records with no summary partner are dropped.
        /// </summary>
        private void ProcessRecords()
        {
            // Reduces each sequence group to a single maximum so that the join below tests each
            // record against its own group maximum.
            var ranges = retryPolicy
                .GroupBy(GetSequenceValue)
                .Select(MaxSequenceByKey);

            var exportRows = retryPolicy
                .Join(ranges, GetRecordSequence, GetEntryNumber, PairWithRange)
                .Where(IsSousSeqMax)
                .Select(ToExportRow);

            var entries = exportRows
                .Join(auditLog, GetExportEntry, GetSummaryCount, PairExportWithSummary)
                .Where(IsSequenceMatch)
                .Select(CreateEntryRecord);

            // ToArray forces the deferred query to run now; until then none of the joins above is
            // evaluated.
            connectionHandle = entries.ToArray();
        }

        /// <summary>
        /// Keeps only summary rows whose destination agrees with their mode group, then only
        /// sub-stays whose sequence matches.
        /// </summary>
        private void MatchEpisodes()
        {
            var groups = auditLog
                .GroupBy(MakeModeKey)
                .Select(BuildGroupSummary);

            var summaries = auditLog
                .Join(groups, GetAdmissionCode, GetGroupSequenceNumber, PairWithGroup)
                .Where(IsSameDestination)
                .Select(CreateSummaryRow);

            var subStays = summaries
                .Join(retryPolicy, GetSummarySequenceNumber, GetSubStayDuration, PairWithSubStay)
                .Where(IsSubStaySequenceMatch)
                .Select(CreateSubStayRecord);

            innerSourceAlt = subStays.ToArray();
        }

        private void SortRecords()
        {
            var exportRows = retryPolicy
                .Join(auditLog, GetSubStayDays, GetEntryCode, PairSubStayWithStay)
                .Where(IsStayMatch)
                .Select(CreateExportRow);

            // An inner join drops any export row that has no anonymised patient record, and emits
            // one row per match when keys repeat.
            var records = exportRows
                .Join(anoRecords, GetExportSequenceNumber, GetPatientProvenance, CreatePatientStayRecord);

            errorSink = records
                .OrderBy(GetStayEntrySequence)
                .ThenBy(GetStayEntryMode)
                .ToArray();
        }
    }
}
