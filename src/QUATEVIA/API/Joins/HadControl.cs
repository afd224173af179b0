using System.Linq;

namespace QUATEVIA.API.Joins
{
    /// <summary>
    /// Gestion du fichier ExDg
    /// </summary>
    public partial class HadControl : IHadController
    {
        public string Finess { get; set; }
        public int Period { get; set; }
        public int Year { get; set; }
        public bool IsInitialized { get; set; }
        #region Fichiers
        /// <summary>
        /// Fichier Rapss
        /// </summary>
        public string RapssFile { get; set; }
        /// <summary>
        /// Fichier Tra
        /// </summary>
        public string TraFile { get; set; }
        /// <summary>
        /// Fichier Ano
        /// </summary>
        public string AnoFile { get; set; }
        public string LegFile { get; set; }
        public string ResultFile { get; set; }
        #endregion

        #region Méthodes privées
        private void AlimenteSejours()
        {
            // Séquence maximale par fin de sous-séquence
            var groupes = ((Entries.BatchRecord[])this.traRecords).GroupBy(GetTraStayNumber).Select(BuildMaxSequenceGroup);

            // Each record is paired with its group's maximum, then the filter keeps only records
            // that match it, so a group can yield several records if they tie.
            var fusions = ((Entries.BatchRecord[])this.traRecords)
                .Join(groupes, GetTraStayNumberForMaximum, GetMaximumStayNumber, PairWithMaxSequence)
                .Where(MatchesMaxSequence)
                .Select(ToMergedRecord);

            var lignes = fusions
                .Join((Records.ExtendedRecord[])this.rapssRecords, GetMergedRecordStayNumber, GetRapssStayNumber, PairMergedWithSubStay)
                .Where(MatchesMergedSequence)
                .Select(MapToExportRow);

            // The query is deferred until ToArray, so traRecords and rapssRecords are read here, and
            // stayReferences holds a snapshot.
            this.stayReferences = lignes.ToArray();
        }

        private void AlimenteSequences()
        {
            // Grouping on a key pair gives one bound per group; the later filter keeps only
            // records inside those bounds.
            var groupes = ((Records.ExtendedRecord[])this.rapssRecords).GroupBy(ToKeyPair).Select(BuildMaxTextGroup);

            var details = ((Records.ExtendedRecord[])this.rapssRecords)
                .Join(groupes, GetRapssStayNumberForSequences, GetGroupStayNumber, PairWithGroup)
                .Where(MatchesGroupBounds)
                .Select(ToWideRecord);

            var lignes = details
                .Join((Entries.BatchRecord[])this.traRecords, GetDetailRowStayNumber, GetTraStayNumberForSequences, PairWideWithSequence)
                .Where(MatchesWideSequence)
                .Select(MapToSequenceRow);

            // Only details with a matching traRecords sequence reach sequenceReferences.
            this.sequenceReferences = lignes.ToArray();
        }

        private void AlimenteExDg()
        {
            // Alimente le tableau VenueExDg
            var venues = ((Entries.BatchRecord[])this.traRecords)
                .Join((Records.ExtendedRecord[])this.rapssRecords, GetTraStayNumberForStays, GetRapssStayNumberForStays, PairSequenceWithRecord)
                .Where(MatchesRecordStart)
                .Select(ToJoinedRecord);

            // Inner join: a joined record with no matching patient summary produces no stay and is
            // dropped.
            var sejours = venues.Join((Customers.SummaryRecord[])this.anoRecords, GetJoinedRecordStayNumber, GetAnoStayNumber, MapToStayRecord);

            // Sorted by stay code, then record year, so consumers of rpssRecords can rely on that
            // order.
            this.rpssRecords = sejours.OrderBy(GetStayCode).ThenBy(GetRecordSequenceKey).ToArray();
        }
        #endregion
    }
}
