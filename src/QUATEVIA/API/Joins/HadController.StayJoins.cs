using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Accounts;
using Finance;
using Inner;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Not inlined, so this step keeps its own stack frame. It is one of six parallel steps (A
        /// to F) that differ only in the key, filter and conversion used.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsA()
        {
            // Key selectors and the pair selector are cached in fields on first use, so later
            // calls reuse the same delegates instead of creating new ones.
            if (accountTierKey == null)
                accountTierKey = GetStayExitCode;
            if (shipmentTierKey == null)
                shipmentTierKey = GetRecordExitCode;
            if (joinAccountByTier == null)
                joinAccountByTier = PairStayWithExitRecord;

            // An inner equi-join: a stay record with no sequence record of the same key yields
            // nothing, and a key shared by n stays and m sequences yields n × m pairs, e.g. 2 × 3
            // = 6.
            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    accountTierKey, shipmentTierKey, joinAccountByTier);

            if (joinedTierFilter == null)
                joinedTierFilter = SupplierDiffersFromNote;
            // Where and Select are deferred, so the join, the filter and the conversion all run
            // only when AddRange below enumerates the result.
            var failingPairs = joinedPairs.Where(joinedTierFilter);

            if (toLedgerFromTier == null)
                toLedgerFromTier = CreateSupplierAnomaly;
            // Each pair kept by the filter becomes exactly one stay entry, so the entries appended
            // equal the filtered pairs in count and order.
            var anomalies = failingPairs.Select(toLedgerFromTier);

            // The join runs here, and its results are appended after any entries already in the
            // list. Nothing is cleared, so calling a step twice adds its entries twice.
            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline as AppendJoinedRowsA, but pairs records on the status key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsB()
        {
            if (accountStatusKey == null)
                accountStatusKey = GetShipDateCheckRecordKey;
            if (shipmentStatusKey == null)
                shipmentStatusKey = GetShipDateCheckSequenceKey;
            if (joinAccountByStatus == null)
                joinAccountByStatus = PairForShipDateCheck;

            // Pairs come out in the order of the stay records, and within one stay in the order of
            // its matching sequence records.
            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    accountStatusKey, shipmentStatusKey, joinAccountByStatus);

            if (joinedStatusFilter == null)
                joinedStatusFilter = ShipDateDiffersFromEndDate;
            var failingPairs = joinedPairs.Where(joinedStatusFilter);

            if (toLedgerFromStatus == null)
                toLedgerFromStatus = CreateShipDateAnomaly;
            var anomalies = failingPairs.Select(toLedgerFromStatus);

            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, but pairs records on the weight key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsC()
        {
            if (accountWeightKey == null)
                accountWeightKey = GetTrackingCheckRecordKey;
            if (shipmentWeightKey == null)
                shipmentWeightKey = GetTrackingCheckSequenceKey;
            if (joinAccountByWeight == null)
                joinAccountByWeight = PairForTrackingCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    accountWeightKey, shipmentWeightKey, joinAccountByWeight);

            if (joinedWeightFilter == null)
                joinedWeightFilter = TrackingDiffersFromReference;
            var failingPairs = joinedPairs.Where(joinedWeightFilter);

            if (toLedgerFromWeight == null)
                toLedgerFromWeight = CreateTrackingAnomaly;
            var anomalies = failingPairs.Select(toLedgerFromWeight);

            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, but pairs records on the priority key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsD()
        {
            if (accountPriorityKey == null)
                accountPriorityKey = GetReceivedDateCheckRecordKey;
            if (shipmentPriorityKey == null)
                shipmentPriorityKey = GetReceivedDateCheckSequenceKey;
            if (joinAccountByPriority == null)
                joinAccountByPriority = PairForReceivedDateCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    accountPriorityKey, shipmentPriorityKey, joinAccountByPriority);

            if (joinedPriorityFilter == null)
                joinedPriorityFilter = ReceivedDateDiffersFromExitDate;
            var failingPairs = joinedPairs.Where(joinedPriorityFilter);

            if (toLedgerFromPriority == null)
                toLedgerFromPriority = CreateReceivedDateAnomaly;
            var anomalies = failingPairs.Select(toLedgerFromPriority);

            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, but pairs records on the code key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsE()
        {
            if (accountCodeKey == null)
                accountCodeKey = GetChannelCheckRecordKey;
            if (shipmentCodeKey == null)
                shipmentCodeKey = GetChannelCheckSequenceKey;
            if (joinAccountByCode == null)
                joinAccountByCode = PairForChannelCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    accountCodeKey, shipmentCodeKey, joinAccountByCode);

            if (joinedCodeFilter == null)
                joinedCodeFilter = ChannelDiffersFromDestination;
            var failingPairs = joinedPairs.Where(joinedCodeFilter);

            if (toLedgerFromCode == null)
                toLedgerFromCode = CreateChannelAnomaly;
            var anomalies = failingPairs.Select(toLedgerFromCode);

            outputRecords
                .AddRange(anomalies);
        }

        /// <summary>
        /// Same pipeline, but pairs records on the zone key. The order in which the six steps run
        /// decides where each group of entries sits in the output list.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsF()
        {
            if (accountZoneKey == null)
                accountZoneKey = GetStartDateCheckRecordKey;
            if (shipmentZoneKey == null)
                shipmentZoneKey = GetStartDateCheckSequenceKey;
            if (joinAccountByZone == null)
                joinAccountByZone = PairForStartDateCheck;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joinedPairs =
                rpssRecords.Join(
                    stayReferences,
                    accountZoneKey, shipmentZoneKey, joinAccountByZone);

            if (joinedZoneFilter == null)
                joinedZoneFilter = StartDateDiffersFromShipDate;
            var failingPairs = joinedPairs.Where(joinedZoneFilter);

            if (toLedgerFromZone == null)
                toLedgerFromZone = CreateStartDateAnomaly;
            var anomalies = failingPairs.Select(toLedgerFromZone);

            outputRecords
                .AddRange(anomalies);
        }
    }
}
