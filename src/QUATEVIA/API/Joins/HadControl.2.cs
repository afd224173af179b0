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
        private void AlimenteLignes()
        {
            // Séquence maximale par fin de sous-séquence
            var groupes = ((Entries.BatchRecord[])this.cacheOne).GroupBy(GetSubSequenceEnd).Select(BuildMaxSequenceGroup);

            // Each record is paired with its group's maximum, then the filter keeps only records
            // that match it, so a group can yield several records if they tie.
            var fusions = ((Entries.BatchRecord[])this.cacheOne)
                .Join(groupes, GetSubSequenceEndValue, GetPairFirst, PairWithMaxSequence)
                .Where(MatchesMaxSequence)
                .Select(ToMergedRecord);

            var lignes = fusions
                .Join((Records.ExtendedRecord[])this.cacheThree, GetMergedRecordFirst, GetDestinationCode, PairMergedWithSubStay)
                .Where(MatchesMergedSequence)
                .Select(MapToExportRow);

            // The query is deferred until ToArray, so cacheOne and cacheThree are read here, and
            // cacheFour holds a snapshot.
            this.cacheFour = lignes.ToArray();
        }

        private void AlimenteLeg()
        {
            // Grouping on a key pair gives one bound per group; the later filter keeps only
            // records inside those bounds.
            var groupes = ((Records.ExtendedRecord[])this.cacheThree).GroupBy(ToKeyPair).Select(BuildMaxTextGroup);

            var details = ((Records.ExtendedRecord[])this.cacheThree)
                .Join(groupes, GetCodeValue, GetGroupCode, PairWithGroup)
                .Where(MatchesGroupBounds)
                .Select(ToWideRecord);

            var lignes = details
                .Join((Entries.BatchRecord[])this.cacheOne, GetWideRecordCode, GetSubSequenceEndCode, PairWideWithSequence)
                .Where(MatchesWideSequence)
                .Select(MapToSequenceRow);

            // Only details with a matching cacheOne sequence reach legRecords.
            this.legRecords = lignes.ToArray();
        }

        private void AlimenteExDg()
        {
            // Alimente le tableau VenueExDg
            var venues = ((Entries.BatchRecord[])this.cacheOne)
                .Join((Records.ExtendedRecord[])this.cacheThree, GetSubSequenceEndIndex, GetDestinationIndex, PairSequenceWithRecord)
                .Where(MatchesRecordStart)
                .Select(ToJoinedRecord);

            // Inner join: a joined record with no matching patient summary produces no stay and is
            // dropped.
            var sejours = venues.Join((Customers.SummaryRecord[])this.anoRecords, GetJoinedRecordCode, GetSex, MapToStayRecord);

            // Sorted by stay code, then record year, so consumers of firstSource can rely on that
            // order.
            this.firstSource = sejours.OrderBy(GetStayCode).ThenBy(GetRecordYear).ToArray();
        }
        #endregion
    }
}
