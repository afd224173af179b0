using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Accounts;
using Billing;
using Finance;
using Inner;

namespace QUATEVIA.API.Joins
{
  public partial class HadController : IHadController
  {
    /// <summary>
    /// Each of the five collectors runs one inner join of the account records against a second
    /// source and appends the stay records from the surviving pairs to outputRecords.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CollectFirstJoin()
    {
      try
      {
        // Delegates are created on first use and cached in fields, so later calls reuse the same
        // instances.
        if (accountChannelKey == null)
          accountChannelKey = GetContactUnitsCheckRecordKey;
        if (innerKeySelectorA == null)
          innerKeySelectorA = GetContactUnitsCheckSequenceKey;
        if (joinAccountByChannel == null)
          joinAccountByChannel = PairForContactUnitsCheck;
        // Join is lazy: no key is read and no pair is formed until AddRange enumerates the query,
        // so a throwing selector or filter surfaces from that call.
        var joined = rpssRecords.Join(stayReferences, accountChannelKey,
                                   innerKeySelectorA, joinAccountByChannel);
        if (joinedChannelFilter == null)
          joinedChannelFilter = ContactUnitsDifferFromStatus;
        var filtered = joined.Where(joinedChannelFilter);
        if (selectProjectorA == null)
          selectProjectorA = CreateContactUnitsAnomaly;
        var records = filtered.Select(selectProjectorA);

        // The append order follows the order the collectors are called; records from each join
        // keep account order.
        outputRecords.AddRange(records);
      }
      catch
      {
        // Rethrowing with a bare throw keeps the original stack trace.
        throw;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CollectSecondJoin()
    {
      try
      {
        if (accountBatchKey == null)
          accountBatchKey = GetPaidDateCheckRecordKey;
        if (innerKeySelectorB == null)
          innerKeySelectorB = GetPaidDateCheckSequenceKey;
        if (joinAccountByBatch == null)
          joinAccountByBatch = PairForPaidDateCheck;
        var joined = rpssRecords.Join(stayReferences, accountBatchKey,
                                   innerKeySelectorB, joinAccountByBatch);
        if (joinedBatchFilter == null)
          joinedBatchFilter = PaidDateMatchesExitDateWithoutContact;
        var filtered = joined.Where(joinedBatchFilter);
        if (selectProjectorB == null)
          selectProjectorB = CreatePaidDateAnomaly;
        var records = filtered.Select(selectProjectorB);

        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CollectThirdJoin()
    {
      try
      {
        if (accountGroupKey == null)
          accountGroupKey = GetEndDateCheckRecordKey;
        if (innerKeySelectorC == null)
          innerKeySelectorC = GetEndDateCheckSequenceKey;
        if (joinAccountByGroup == null)
          joinAccountByGroup = PairForEndDateCheck;
        var joined = rpssRecords.Join(stayReferences, accountGroupKey,
                                   innerKeySelectorC, joinAccountByGroup);
        if (joinedGroupFilter == null)
          joinedGroupFilter = EndDateDiffersFromExitDate;
        var filtered = joined.Where(joinedGroupFilter);
        if (selectProjectorC == null)
          selectProjectorC = CreateEndDateAnomaly;
        var records = filtered.Select(selectProjectorC);

        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CollectFourthJoin()
    {
      try
      {
        if (accountLaneKey == null)
          accountLaneKey = GetContactDatesCheckRecordKey;
        if (innerKeySelectorD == null)
          innerKeySelectorD = GetContactDatesCheckSequenceKey;
        if (joinAccountByLane == null)
          joinAccountByLane = PairForContactDatesCheck;
        var joined = rpssRecords.Join(stayReferences, accountLaneKey,
                                   innerKeySelectorD, joinAccountByLane);
        if (joinedLaneFilter == null)
          joinedLaneFilter = ContactDatesInconsistent;
        var filtered = joined.Where(joinedLaneFilter);
        if (selectProjectorD == null)
          selectProjectorD = CreateContactDatesAnomaly;
        var records = filtered.Select(selectProjectorD);

        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CollectFifthJoin()
    {
      try
      {
        // The fifth join pairs accounts with header records rather than sequence records.
        if (accountSlotKey == null)
          accountSlotKey = GetHeaderCheckRecordKey;
        if (innerKeySelectorE == null)
          innerKeySelectorE = GetHeaderKey;
        if (joinAccountByInvoice == null)
          joinAccountByInvoice = PairRecords;
        var joined = rpssRecords.Join(sequenceReferences, accountSlotKey,
                                   innerKeySelectorE, joinAccountByInvoice);
        if (joinedInvoiceFilter == null)
          joinedInvoiceFilter = IsPrimaryCodeMatch;
        var filtered = joined.Where(joinedInvoiceFilter);
        if (selectProjectorE == null)
          selectProjectorE = BuildSourceSummary;
        var records = filtered.Select(selectProjectorE);

        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }
  }
}
