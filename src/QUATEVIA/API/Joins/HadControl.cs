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
        private object cacheOne;
        private object anoRecords;
        private object cacheThree;
        private object legRecords;
        private object cacheFour;
        private object firstSource;
        private object output;
    }
}
