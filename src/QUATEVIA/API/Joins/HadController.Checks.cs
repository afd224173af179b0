/*
 * Checks rpssRecords for anomalies and appends one SejourRecord per finding to outputRecords. One
 * pass walks the records in array order, tracking a key, a cycle and a position inside it, and
 * flags breaks in numbering and in date continuity. The other checks inner-join the same records
 * to stayReferences or sequenceReferences, keep the pairs their predicate accepts and map each
 * pair to an entry. AppendDuplicateAnomalies groups the records by a key instead and keeps the
 * groups HasMultipleGroupMembers accepts. Every check only appends, so entries from several calls
 * pile up in outputRecords in call order.
 */
using Accounts;
using QUATEVIA.API.PP.COMMUN;
using Billing;
using Finance;
using Inner;

using System;
using System.Collections.Generic;
using System.Linq;

namespace QUATEVIA.API.Joins
{
  public partial class HadController : IHadController
  {
    /// <summary>
    /// Records of one Quantity must be contiguous in rpssRecords, because a change of Quantity
    /// restarts tracking and a key that comes back later starts a new run. Units is split into a
    /// cycle (Units / 10000) and a position (Units % 10000). Example: 10003 is cycle 1, position 3.
    /// </summary>
    private void AppendSequenceOrderAnomalies()
    {
      DateTime start = Utils.DATE_DEB_DEFAUT;
      DateTime end = Utils.DATE_FIN_DEFAUT;
      int sequence = -999;
      DateTime expectedDue = Utils.DATE_DEB_DEFAUT;
      DateTime previousPaid = Utils.DATE_FIN_DEFAUT;
      bool isFirst = true;
      int previousKey = -999;
      int cycle = -999;

      DataRecord[] records = rpssRecords;
      for (int index = 0; index < records.Length; index++)
      {
        DataRecord record = records[index];

        // The first record of a key sets the baseline cycle, position and dates; isFirst keeps it
        // from being checked against itself.
        if (record.Quantity != previousKey)
        {
          isFirst = true;
          previousKey = record.Quantity;
          cycle = record.Units / 10000;
          start = record.StartDate;
          end = record.EndDate;
          sequence = record.Units % 10000;
          expectedDue = record.DueDate;
          previousPaid = record.PaidDate;
        }
        else if (record.Units / 10000 != cycle)
        {
          // end holds the EndDate of the first record of the cycle being left, and previousPaid
          // holds the PaidDate of that cycle's last record.
          if (DateNotEqual(previousPaid, end))
          {
            AddSejourEvent(record, "RQA3ADAAOAA=");
          }

          // Example: leaving cycle 1, a record with Units 30001 expects cycle 2, position 1 and a
          // start one day after end. Because 3 != 2, the jump event is raised, and its StartDate
          // is still compared with that start.
          cycle++;
          sequence = 1;
          start = end.AddDays(1d);

          // The jump and start tests are skipped when the incremented cycle is 1 or lower, for
          // example when moving from cycle 0 to cycle 1.
          if (cycle > 1)
          {
            if (record.Units / 10000 != cycle)
            {
              AddSejourEvent(record, "RQA3ADAAMAA=");
            }
            if (DateNotEqual(record.StartDate, start))
            {
              AddSejourEvent(record, "RQA3ADAAMQA=");
            }
          }

          // A jump is reported once: the later records of the same cycle follow on it.
          cycle = record.Units / 10000;
          end = record.EndDate;
        }

        // For a reset record, previousPaid was just set to its own PaidDate and the value goes
        // unused, because isFirst skips the tests below.
        expectedDue = previousPaid.AddDays(1d);

        if (!isFirst)
        {
          // Right after a cycle change sequence is 1, so the new cycle must open at position 1.
          // Otherwise the position must equal the expected count. Example: 10004 after 10003
          // passes, but 10006 fails.
          if (record.Units % 10000 != sequence)
          {
            AddSejourEvent(record, "RQA3ADAANQA=");
          }
          if (DateNotEqual(record.DueDate, expectedDue))
          {
            AddSejourEvent(record, "RQA3ADAANgA=");
          }
        }

        // sequence grows from the expected value, not from the record's own position.
        sequence++;
        previousPaid = record.PaidDate;
        isFirst = false;
      }
    }

    /// <summary>
    /// Builds an entry from the record's four identifiers and the code decoded by TextDecoder, then
    /// appends it. One record can yield several entries when it fails several tests.
    /// </summary>
    private void AddSejourEvent(DataRecord source, string encodedCode)
    {
      SejourRecord entry = new SejourRecord();
      entry.SeqEntryNumber = source.Quantity;
      entry.SeqFactNumber = source.Priority;
      entry.SeqNumber = source.Description;
      entry.SousSeqNumber = source.Location;
      entry.EventCode = TextDecoder.DecodeBase64Unicode(encodedCode);
      outputRecords.Add(entry);
    }

    private void AppendBlankExitModeAnomalies()
    {
      // Enumerable.Join is an inner join: a record with no matching reference key yields nothing,
      // and a record matching several references yields one pair per match.
      IEnumerable<JoinedPair<DataRecord, SequenceRecord>> joined =
        Enumerable.Join<DataRecord, SequenceRecord, int, JoinedPair<DataRecord, SequenceRecord>>(
          rpssRecords,
          stayReferences,
          GetBlankExitModeCheckStayKey,
          GetBlankExitModeCheckReferenceKey,
          PairForBlankExitModeCheck);
      IEnumerable<JoinedPair<DataRecord, SequenceRecord>> filtered =
        Enumerable.Where<JoinedPair<DataRecord, SequenceRecord>>(joined, LastSubSequenceHasBlankExitMode);
      IEnumerable<SejourRecord> entries =
        Enumerable.Select<JoinedPair<DataRecord, SequenceRecord>, SejourRecord>(filtered, CreateBlankExitModeAnomaly);

      // The query is lazy, so the join, filter and mapping run only when AddRange enumerates it.
      outputRecords.AddRange(entries);
    }

    private void AppendSequenceStartAnomalies()
    {
      // Follows the same join, filter and map shape as the exit-mode check, but against
      // sequenceReferences with this check's own key selectors, predicate and entry builder.
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> joined =
        Enumerable.Join<DataRecord, HeaderRecord, int, JoinedPair<DataRecord, HeaderRecord>>(
          rpssRecords,
          sequenceReferences,
          GetSequenceStartCheckStayKey,
          GetSequenceStartCheckReferenceKey,
          PairForSequenceStartCheck);
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> filtered =
        Enumerable.Where<JoinedPair<DataRecord, HeaderRecord>>(joined, SequenceStartDiffers);
      IEnumerable<SejourRecord> entries =
        Enumerable.Select<JoinedPair<DataRecord, HeaderRecord>, SejourRecord>(filtered, CreateSequenceStartAnomaly);

      outputRecords.AddRange(entries);
    }

    private void AppendSequenceEndAnomalies()
    {
      // Follows the same shape, with the end-specific selectors, so a record can be reported by
      // both the start and end checks.
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> joined =
        Enumerable.Join<DataRecord, HeaderRecord, int, JoinedPair<DataRecord, HeaderRecord>>(
          rpssRecords,
          sequenceReferences,
          GetSequenceEndCheckStayKey,
          GetSequenceEndCheckReferenceKey,
          PairForSequenceEndCheck);
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> filtered =
        Enumerable.Where<JoinedPair<DataRecord, HeaderRecord>>(joined, SequenceEndDiffers);
      IEnumerable<SejourRecord> entries =
        Enumerable.Select<JoinedPair<DataRecord, HeaderRecord>, SejourRecord>(filtered, CreateSequenceEndAnomaly);

      outputRecords.AddRange(entries);
    }

    private void AppendMppAnomalies()
    {
      // Follows the same pattern, and only records whose key finds a match in sequenceReferences
      // are tested.
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> joined =
        Enumerable.Join<DataRecord, HeaderRecord, int, JoinedPair<DataRecord, HeaderRecord>>(
          rpssRecords,
          sequenceReferences,
          GetMppCheckStayKey,
          GetMppCheckReferenceKey,
          PairForMppCheck);
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> filtered =
        Enumerable.Where<JoinedPair<DataRecord, HeaderRecord>>(joined, MppDiffers);
      IEnumerable<SejourRecord> entries =
        Enumerable.Select<JoinedPair<DataRecord, HeaderRecord>, SejourRecord>(filtered, CreateMppAnomaly);

      outputRecords.AddRange(entries);
    }

    private void AppendMpaAnomalies()
    {
      // Works like the check above, with its own selectors, predicate and builder.
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> joined =
        Enumerable.Join<DataRecord, HeaderRecord, int, JoinedPair<DataRecord, HeaderRecord>>(
          rpssRecords,
          sequenceReferences,
          GetMpaCheckStayKey,
          GetMpaCheckReferenceKey,
          PairForMpaCheck);
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> filtered =
        Enumerable.Where<JoinedPair<DataRecord, HeaderRecord>>(joined, MpaDiffers);
      IEnumerable<SejourRecord> entries =
        Enumerable.Select<JoinedPair<DataRecord, HeaderRecord>, SejourRecord>(filtered, CreateMpaAnomaly);

      outputRecords.AddRange(entries);
    }

    private void AppendDuplicateAnomalies()
    {
      // One entry per group of records that share the four sequence identifiers.
      IEnumerable<SejourRecord> entries = rpssRecords
        .GroupBy(GetDuplicateKey)
        .Select(CreateGroupCount)
        .Where(HasMultipleGroupMembers)
        .Select(CreateDuplicateAnomaly);

      outputRecords.AddRange(entries);
    }

    private void AppendIkAnomalies()
    {
      // Follows the same inner-join pattern: an unmatched record is never tested, and a record
      // matching several references can yield several entries.
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> joined =
        Enumerable.Join<DataRecord, HeaderRecord, int, JoinedPair<DataRecord, HeaderRecord>>(
          rpssRecords,
          sequenceReferences,
          GetIkCheckStayKey,
          GetIkCheckReferenceKey,
          PairForIkCheck);
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> filtered =
        Enumerable.Where<JoinedPair<DataRecord, HeaderRecord>>(joined, IkDiffers);
      IEnumerable<SejourRecord> entries =
        Enumerable.Select<JoinedPair<DataRecord, HeaderRecord>, SejourRecord>(filtered, CreateIkAnomaly);

      outputRecords.AddRange(entries);
    }

    private void AppendAvqAnomalies()
    {
      // Follows the same pattern as the checks above, evaluated lazily until AddRange runs.
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> joined =
        Enumerable.Join<DataRecord, HeaderRecord, int, JoinedPair<DataRecord, HeaderRecord>>(
          rpssRecords,
          sequenceReferences,
          GetAvqCheckStayKey,
          GetAvqCheckReferenceKey,
          PairForAvqCheck);
      IEnumerable<JoinedPair<DataRecord, HeaderRecord>> filtered =
        Enumerable.Where<JoinedPair<DataRecord, HeaderRecord>>(joined, AvqDiffers);
      IEnumerable<SejourRecord> entries =
        Enumerable.Select<JoinedPair<DataRecord, HeaderRecord>, SejourRecord>(filtered, CreateAvqAnomaly);

      outputRecords.AddRange(entries);
    }
  }
}
