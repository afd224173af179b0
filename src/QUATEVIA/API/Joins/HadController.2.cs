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
            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> allUseless =
                ((IEnumerable<DataRecord>)errorSink).Join(
                    (IEnumerable<SequenceRecord>)connectionHandle,
                    accountTierKey, shipmentTierKey, joinAccountByTier);

            if (joinedTierFilter == null)
                joinedTierFilter = IsTierMatch;
            // Where and Select are deferred, so the join, the filter and the conversion all run
            // only when AddRange below enumerates the result.
            var revise01 = allUseless.Where(joinedTierFilter);

            if (toLedgerFromTier == null)
                toLedgerFromTier = ToLedgerByTier;
            // Each pair kept by the filter becomes exactly one stay entry, so the entries appended
            // equal the filtered pairs in count and order.
            var tobeChanged = revise01.Select(toLedgerFromTier);

            bool flag = AlwaysFalseFlag();
            // The join runs here, and its results are appended after any entries already in the
            // list. Nothing is cleared, so calling a step twice adds its entries twice.
            if (AlwaysTrueFlag())
            {
                ((List<SejourRecord>)outputRecords)
                    .AddRange(tobeChanged);
            }
        }

        /// <summary>
        /// Same pipeline as AppendJoinedRowsA, but pairs records on the status key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsB()
        {
            if (accountStatusKey == null)
                accountStatusKey = GetAccountStatusKey;
            if (shipmentStatusKey == null)
                shipmentStatusKey = GetSequenceStatusKey;
            if (joinAccountByStatus == null)
                joinAccountByStatus = PairByStatus;

            // Pairs come out in the order of the stay records, and within one stay in the order of
            // its matching sequence records.
            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> allUseless =
                ((IEnumerable<DataRecord>)errorSink).Join(
                    (IEnumerable<SequenceRecord>)connectionHandle,
                    accountStatusKey, shipmentStatusKey, joinAccountByStatus);

            if (joinedStatusFilter == null)
                joinedStatusFilter = IsStatusMatch;
            var revise01 = allUseless.Where(joinedStatusFilter);

            if (toLedgerFromStatus == null)
                toLedgerFromStatus = ToLedgerByStatus;
            var tobeChanged = revise01.Select(toLedgerFromStatus);

            bool flag = AlwaysTrueFlag();
            if (!(AlwaysFalseFlag()))
            {
                ((List<SejourRecord>)outputRecords)
                    .AddRange(tobeChanged);
            }
        }

        /// <summary>
        /// Same pipeline, but pairs records on the weight key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsC()
        {
            if (accountWeightKey == null)
                accountWeightKey = GetAccountWeightKey;
            if (shipmentWeightKey == null)
                shipmentWeightKey = GetSequenceWeightKey;
            if (joinAccountByWeight == null)
                joinAccountByWeight = PairByWeight;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> allUseless =
                ((IEnumerable<DataRecord>)errorSink).Join(
                    (IEnumerable<SequenceRecord>)connectionHandle,
                    accountWeightKey, shipmentWeightKey, joinAccountByWeight);

            if (joinedWeightFilter == null)
                joinedWeightFilter = IsWeightMatch;
            var revise01 = allUseless.Where(joinedWeightFilter);

            if (toLedgerFromWeight == null)
                toLedgerFromWeight = ToLedgerByWeight;
            var tobeChanged = revise01.Select(toLedgerFromWeight);

            bool flag = AlwaysFalseFlag();
            if (AlwaysTrueFlag())
            {
                ((List<SejourRecord>)outputRecords)
                    .AddRange(tobeChanged);
            }
        }

        /// <summary>
        /// Same pipeline, but pairs records on the priority key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsD()
        {
            if (accountPriorityKey == null)
                accountPriorityKey = GetAccountPriorityKey;
            if (shipmentPriorityKey == null)
                shipmentPriorityKey = GetSequencePriorityKey;
            if (joinAccountByPriority == null)
                joinAccountByPriority = PairByPriority;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> allUseless =
                ((IEnumerable<DataRecord>)errorSink).Join(
                    (IEnumerable<SequenceRecord>)connectionHandle,
                    accountPriorityKey, shipmentPriorityKey, joinAccountByPriority);

            if (joinedPriorityFilter == null)
                joinedPriorityFilter = IsPriorityMatch;
            var revise01 = allUseless.Where(joinedPriorityFilter);

            if (toLedgerFromPriority == null)
                toLedgerFromPriority = ToLedgerByPriority;
            var tobeChanged = revise01.Select(toLedgerFromPriority);

            if (AlwaysTrueFlag())
            {
                AlwaysFalseFlag();
                ((List<SejourRecord>)outputRecords)
                    .AddRange(tobeChanged);
            }
        }

        /// <summary>
        /// Same pipeline, but pairs records on the code key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsE()
        {
            if (accountCodeKey == null)
                accountCodeKey = GetAccountCodeKey;
            if (shipmentCodeKey == null)
                shipmentCodeKey = GetSequenceCodeKey;
            if (joinAccountByCode == null)
                joinAccountByCode = PairByCode;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> allUseless =
                ((IEnumerable<DataRecord>)errorSink).Join(
                    (IEnumerable<SequenceRecord>)connectionHandle,
                    accountCodeKey, shipmentCodeKey, joinAccountByCode);

            if (joinedCodeFilter == null)
                joinedCodeFilter = IsCodeMatch;
            var revise01 = allUseless.Where(joinedCodeFilter);

            if (toLedgerFromCode == null)
                toLedgerFromCode = ToLedgerByCode;
            var tobeChanged = revise01.Select(toLedgerFromCode);

            if (AlwaysTrueFlag())
            {
                ((List<SejourRecord>)outputRecords)
                    .AddRange(tobeChanged);
            }
        }

        /// <summary>
        /// Same pipeline, but pairs records on the zone key. The order in which the six steps run
        /// decides where each group of entries sits in the output list.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendJoinedRowsF()
        {
            if (accountZoneKey == null)
                accountZoneKey = GetAccountZoneKey;
            if (shipmentZoneKey == null)
                shipmentZoneKey = GetSequenceZoneKey;
            if (joinAccountByZone == null)
                joinAccountByZone = PairByZone;

            IEnumerable<JoinedPair<DataRecord, SequenceRecord>> allUseless =
                ((IEnumerable<DataRecord>)errorSink).Join(
                    (IEnumerable<SequenceRecord>)connectionHandle,
                    accountZoneKey, shipmentZoneKey, joinAccountByZone);

            if (joinedZoneFilter == null)
                joinedZoneFilter = IsZoneMatch;
            var revise01 = allUseless.Where(joinedZoneFilter);

            if (toLedgerFromZone == null)
                toLedgerFromZone = ToLedgerByZone;
            var tobeChanged = revise01.Select(toLedgerFromZone);

            bool flag = AlwaysFalseFlag();
            if (AlwaysTrueFlag())
            {
                ((List<SejourRecord>)outputRecords)
                    .AddRange(tobeChanged);
            }
        }
    }
}
