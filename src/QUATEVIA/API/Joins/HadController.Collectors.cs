/*
 * Five collectors build the same pipeline. Each one joins rpssRecords with a reference source on a
 * pair of key selectors, combines every matching pair, keeps the pairs a predicate accepts,
 * projects each kept pair into a record and appends it to the shared outputRecords. Every key
 * selector, combiner, predicate and projection is held in a field and set to its method the first
 * time that field is null, so later calls reuse the same delegates. The joins are lazy and run
 * only when AddRange enumerates them. Four collectors join against stayReferences and one joins
 * against sequenceReferences.
 */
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
    /// Each of the five collectors runs one inner join of the stay records against a second
    /// source and appends the stay records from the surviving pairs to outputRecords.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendLastSubSequenceAnomalies()
    {
      try
      {
        // A delegate already stored in the field is kept, so the named method is only a default
        // that is used when nothing was assigned before this call.
        if (lastSubSequenceCheckStayKey == null)
          lastSubSequenceCheckStayKey = GetLastSubSequenceCheckStayKey;
        if (lastSubSequenceCheckReferenceKey == null)
          lastSubSequenceCheckReferenceKey = GetLastSubSequenceCheckReferenceKey;
        if (lastSubSequenceCheckPair == null)
          lastSubSequenceCheckPair = PairForLastSubSequenceCheck;
        // The join keeps rpssRecords order and pairs each stay with every reference whose key is
        // equal. A stay with no match yields nothing. A stay whose key matches two references
        // yields two pairs, so duplicate reference keys produce duplicate output.
        var joined = rpssRecords.Join(stayReferences, lastSubSequenceCheckStayKey,
                                   lastSubSequenceCheckReferenceKey, lastSubSequenceCheckPair);
        if (lastSubSequenceCheckFilter == null)
          lastSubSequenceCheckFilter = LastSubSequenceDiffers;
        // Where takes the delegate's current value, so reassigning the field later does not change
        // this pipeline.
        var filtered = joined.Where(lastSubSequenceCheckFilter);
        if (lastSubSequenceAnomaly == null)
          lastSubSequenceAnomaly = CreateLastSubSequenceAnomaly;
        // Nothing has been evaluated yet. The join, filter and projection all run inside the
        // AddRange below, and an exception from any of them surfaces there.
        var records = filtered.Select(lastSubSequenceAnomaly);

        // The append order follows the order the collectors are called; records from each join
        // keep stay order.
        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// NoInlining keeps each collector as its own stack frame, so a failure inside a key, pair,
    /// filter or projection method shows which collector was running.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendEarlierSubSequenceEndAnomalies()
    {
      try
      {
        if (earlierSubSequenceEndCheckStayKey == null)
          earlierSubSequenceEndCheckStayKey = GetEarlierSubSequenceEndCheckStayKey;
        if (earlierSubSequenceEndCheckReferenceKey == null)
          earlierSubSequenceEndCheckReferenceKey = GetEarlierSubSequenceEndCheckReferenceKey;
        if (earlierSubSequenceEndCheckPair == null)
          earlierSubSequenceEndCheckPair = PairForEarlierSubSequenceEndCheck;
        // This collector has the same shape as the first but its own set of cached delegates, so
        // changing its key selectors leaves the other collectors unaffected.
        var joined = rpssRecords.Join(stayReferences, earlierSubSequenceEndCheckStayKey,
                                   earlierSubSequenceEndCheckReferenceKey, earlierSubSequenceEndCheckPair);
        if (earlierSubSequenceEndCheckFilter == null)
          earlierSubSequenceEndCheckFilter = EarlierSubSequenceEndsOnExitDate;
        // Only pairs this predicate accepts become records. If no stay key matches or every pair
        // is rejected, nothing is appended.
        var filtered = joined.Where(earlierSubSequenceEndCheckFilter);
        if (earlierSubSequenceEndAnomaly == null)
          earlierSubSequenceEndAnomaly = CreateEarlierSubSequenceEndAnomaly;
        var records = filtered.Select(earlierSubSequenceEndAnomaly);

        // Calling this collector twice appends its records twice, because outputRecords is not
        // cleared here.
        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendLastSequenceEndAnomalies()
    {
      try
      {
        if (lastSequenceEndCheckStayKey == null)
          lastSequenceEndCheckStayKey = GetLastSequenceEndCheckStayKey;
        if (lastSequenceEndCheckReferenceKey == null)
          lastSequenceEndCheckReferenceKey = GetLastSequenceEndCheckReferenceKey;
        if (lastSequenceEndCheckPair == null)
          lastSequenceEndCheckPair = PairForLastSequenceEndCheck;
        var joined = rpssRecords.Join(stayReferences, lastSequenceEndCheckStayKey,
                                   lastSequenceEndCheckReferenceKey, lastSequenceEndCheckPair);
        if (lastSequenceEndCheckFilter == null)
          lastSequenceEndCheckFilter = LastSequenceEndDiffersFromExitDate;
        var filtered = joined.Where(lastSequenceEndCheckFilter);
        if (lastSequenceEndAnomaly == null)
          lastSequenceEndAnomaly = CreateLastSequenceEndAnomaly;
        var records = filtered.Select(lastSequenceEndAnomaly);

        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendLastSubSequenceEndAnomalies()
    {
      try
      {
        if (lastSubSequenceEndCheckStayKey == null)
          lastSubSequenceEndCheckStayKey = GetLastSubSequenceEndCheckStayKey;
        if (lastSubSequenceEndCheckReferenceKey == null)
          lastSubSequenceEndCheckReferenceKey = GetLastSubSequenceEndCheckReferenceKey;
        if (lastSubSequenceEndCheckPair == null)
          lastSubSequenceEndCheckPair = PairForLastSubSequenceEndCheck;
        // The stay key and reference key must produce values that compare equal for the same stay,
        // or the join silently yields no pairs.
        var joined = rpssRecords.Join(stayReferences, lastSubSequenceEndCheckStayKey,
                                   lastSubSequenceEndCheckReferenceKey, lastSubSequenceEndCheckPair);
        if (lastSubSequenceEndCheckFilter == null)
          lastSubSequenceEndCheckFilter = LastSubSequenceEndDiffers;
        var filtered = joined.Where(lastSubSequenceEndCheckFilter);
        if (lastSubSequenceEndAnomaly == null)
          lastSubSequenceEndAnomaly = CreateLastSubSequenceEndAnomaly;
        var records = filtered.Select(lastSubSequenceEndAnomaly);

        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendFirstSubSequenceStartAnomalies()
    {
      try
      {
        // This join pairs stays with header records rather than sequence records.
        if (firstSubSequenceStartCheckStayKey == null)
          firstSubSequenceStartCheckStayKey = GetFirstSubSequenceStartCheckStayKey;
        if (firstSubSequenceStartCheckReferenceKey == null)
          firstSubSequenceStartCheckReferenceKey = GetFirstSubSequenceStartCheckReferenceKey;
        if (firstSubSequenceStartCheckPair == null)
          firstSubSequenceStartCheckPair = PairForFirstSubSequenceStartCheck;
        // Unlike the other four collectors, this one uses sequenceReferences as the inner source,
        // so its reference key selector must read that source's element type.
        var joined = rpssRecords.Join(sequenceReferences, firstSubSequenceStartCheckStayKey,
                                   firstSubSequenceStartCheckReferenceKey, firstSubSequenceStartCheckPair);
        if (firstSubSequenceStartCheckFilter == null)
          firstSubSequenceStartCheckFilter = FirstSubSequenceStartDiffers;
        var filtered = joined.Where(firstSubSequenceStartCheckFilter);
        if (firstSubSequenceStartAnomaly == null)
          firstSubSequenceStartAnomaly = CreateFirstSubSequenceStartAnomaly;
        var records = filtered.Select(firstSubSequenceStartAnomaly);

        outputRecords.AddRange(records);
      }
      catch
      {
        throw;
      }
    }
  }
}
