/*
 * Compares source DataRecord rows against HeaderRecord and SequenceRecord reference rows and turns
 * each mismatch into a SejourRecord anomaly row. Each check follows one chain: key selectors feed
 * a join, a pair builder wraps the matched rows in a JoinedPair, a predicate decides whether the
 * pair is an anomaly, and a factory builds the anomaly row with a fixed event code. A duplicate
 * check groups records on four identifying fields and counts each group. The last helpers join
 * anomaly rows back to source records and group them by a wider key. All members are static and
 * share no state.
 */
using System;
using System.Linq;
using Accounts;
using QUATEVIA.API.PP.COMMUN;
using Billing;
using Finance;
using Inner;

namespace QUATEVIA.API.Joins
{
  public partial class HadController : IHadController
  {
    /// <summary>
    /// Wraps the record and header unchanged so the predicate and factory that follow can read both
    /// sides of one joined match.
    /// </summary>
    private static JoinedPair<DataRecord, HeaderRecord> PairForFirstSubSequenceStartCheck(DataRecord record, HeaderRecord header)
    {
      return new JoinedPair<DataRecord, HeaderRecord>(record, header);
    }
    /// <summary>
    /// Flags a header match whose due date differs from the header start date, but only for rows
    /// whose Units ends in 0001: Units 20001 gives 20001 % 10000 = 1 and is checked, while Units 10
    /// gives 10 and is skipped. The cast of NO_SEQ turns the sequence match into exact,
    /// case-sensitive string equality with Description.
    /// </summary>
    private static bool FirstSubSequenceStartDiffers(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return pair.a.Description == (string)pair.b.NO_SEQ && pair.a.Units % 10000 == 1 && pair.a.DueDate != pair.b.DAT_DEB_SEQ;
    }
    /// <summary>
    /// Copies the four fields that identify the source row (Quantity, Priority, Description,
    /// Location) into the anomaly, so the anomaly can be traced back to its row and later joined on
    /// SeqEntryNumber.
    /// </summary>
    private static SejourRecord CreateFirstSubSequenceStartAnomaly(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("RQA3ADAANwA=")
      };
    }
    /// <summary>
    /// Each key selector pair in this class must return comparable ints for the join: the source
    /// Quantity on one side, and the header NO_SEQ_ENT or sequence LineCount on the other.
    /// </summary>
    private static int GetBlankExitModeCheckStayKey(DataRecord record)
    {
      // Joins each record to every SequenceRecord whose LineCount equals this Quantity, so one
      // record can yield several pairs.
      return record.Quantity;
    }
    private static int GetBlankExitModeCheckReferenceKey(SequenceRecord sequence)
    {
      return sequence.LineCount;
    }
    /// <summary>
    /// Pairs the record with its sequence so the blank exit mode test can compare Units against
    /// StatusCode.
    /// </summary>
    private static JoinedPair<DataRecord, SequenceRecord> PairForBlankExitModeCheck(DataRecord record, SequenceRecord sequence)
    {
      return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
    }
    /// <summary>
    /// Matches when Contact equals the decoded literal, Units equals the sequence StatusCode and
    /// Channel is blank. The null coalesce before Trim makes a null Channel count as blank instead
    /// of throwing, so null, an empty string and an all-space Channel are all flagged alike.
    /// </summary>
    private static bool LastSubSequenceHasBlankExitMode(JoinedPair<DataRecord, SequenceRecord> pair)
    {
      return pair.a.Contact == TextDecoder.DecodeBase64Unicode("MQA=") && pair.a.Units == pair.b.StatusCode && string.IsNullOrEmpty((pair.a.Channel ?? string.Empty).Trim());
    }
    private static SejourRecord CreateBlankExitModeAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMgA=")
      };
    }
    /// <summary>
    /// Joins on Quantity against the header NO_SEQ_ENT; records with no matching header produce no
    /// pair and so no anomaly.
    /// </summary>
    private static int GetSequenceStartCheckStayKey(DataRecord record)
    {
      return record.Quantity;
    }
    private static int GetSequenceStartCheckReferenceKey(HeaderRecord header)
    {
      return header.NO_SEQ_ENT;
    }
    private static JoinedPair<DataRecord, HeaderRecord> PairForSequenceStartCheck(DataRecord record, HeaderRecord header)
    {
      return new JoinedPair<DataRecord, HeaderRecord>(record, header);
    }
    /// <summary>
    /// Unlike the first-sub-sequence check, this one compares StartDate rather than DueDate and
    /// applies to every Units value whose Description matches NO_SEQ.
    /// </summary>
    private static bool SequenceStartDiffers(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return pair.a.Description == (string)pair.b.NO_SEQ && pair.a.StartDate != pair.b.DAT_DEB_SEQ;
    }
    private static SejourRecord CreateSequenceStartAnomaly(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMAA=")
      };
    }
    /// <summary>
    /// Uses the same Quantity to NO_SEQ_ENT key as the start check, so both checks pair exactly the
    /// same rows.
    /// </summary>
    private static int GetSequenceEndCheckStayKey(DataRecord record)
    {
      return record.Quantity;
    }
    private static int GetSequenceEndCheckReferenceKey(HeaderRecord header)
    {
      return header.NO_SEQ_ENT;
    }
    private static JoinedPair<DataRecord, HeaderRecord> PairForSequenceEndCheck(DataRecord record, HeaderRecord header)
    {
      return new JoinedPair<DataRecord, HeaderRecord>(record, header);
    }
    /// <summary>
    /// The default-end-date test comes first, so a record still carrying Utils.DATE_FIN_DEFAUT is
    /// never compared with DAT_FIN_SEQ; an open-ended record is not reported as an end mismatch.
    /// </summary>
    private static bool SequenceEndDiffers(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return pair.a.EndDate != Utils.DATE_FIN_DEFAUT && pair.a.Description == (string)pair.b.NO_SEQ && pair.a.EndDate != pair.b.DAT_FIN_SEQ;
    }
    private static SejourRecord CreateSequenceEndAnomaly(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMQA=")
      };
    }
    /// <summary>
    /// The four checks that follow (Mpp, Mpa, Ik, Avq) repeat the same join on Quantity and
    /// NO_SEQ_ENT. They differ only in the compared field and the event code.
    /// </summary>
    private static int GetMppCheckStayKey(DataRecord record)
    {
      return record.Quantity;
    }
    private static int GetMppCheckReferenceKey(HeaderRecord header)
    {
      return header.NO_SEQ_ENT;
    }
    private static JoinedPair<DataRecord, HeaderRecord> PairForMppCheck(DataRecord record, HeaderRecord header)
    {
      return new JoinedPair<DataRecord, HeaderRecord>(record, header);
    }
    /// <summary>
    /// Reports a mismatch when Remarks differs from the header MPP for the same sequence.
    /// </summary>
    private static bool MppDiffers(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return pair.a.Description == (string)pair.b.NO_SEQ && pair.a.Remarks != pair.b.MPP;
    }
    private static SejourRecord CreateMppAnomaly(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMgA=")
      };
    }
    private static int GetMpaCheckStayKey(DataRecord record)
    {
      return record.Quantity;
    }
    private static int GetMpaCheckReferenceKey(HeaderRecord header)
    {
      return header.NO_SEQ_ENT;
    }
    private static JoinedPair<DataRecord, HeaderRecord> PairForMpaCheck(DataRecord record, HeaderRecord header)
    {
      return new JoinedPair<DataRecord, HeaderRecord>(record, header);
    }
    /// <summary>
    /// Reports a mismatch when Currency differs from the header MPA.
    /// </summary>
    private static bool MpaDiffers(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return pair.a.Description == (string)pair.b.NO_SEQ && pair.a.Currency != pair.b.MPA;
    }
    private static SejourRecord CreateMpaAnomaly(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADUAMwA=")
      };
    }
    private static int GetIkCheckStayKey(DataRecord record)
    {
      return record.Quantity;
    }
    private static int GetIkCheckReferenceKey(HeaderRecord header)
    {
      return header.NO_SEQ_ENT;
    }
    private static JoinedPair<DataRecord, HeaderRecord> PairForIkCheck(DataRecord record, HeaderRecord header)
    {
      return new JoinedPair<DataRecord, HeaderRecord>(record, header);
    }
    /// <summary>
    /// Reports a mismatch when Tax differs from the header IK.
    /// </summary>
    private static bool IkDiffers(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return pair.a.Description == (string)pair.b.NO_SEQ && pair.a.Tax != pair.b.IK;
    }
    private static SejourRecord CreateIkAnomaly(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADUANAA=")
      };
    }
    private static int GetAvqCheckStayKey(DataRecord record)
    {
      return record.Quantity;
    }
    private static int GetAvqCheckReferenceKey(HeaderRecord header)
    {
      return header.NO_SEQ_ENT;
    }
    private static JoinedPair<DataRecord, HeaderRecord> PairForAvqCheck(DataRecord record, HeaderRecord header)
    {
      return new JoinedPair<DataRecord, HeaderRecord>(record, header);
    }
    /// <summary>
    /// Reports a mismatch when Discount differs from the header AVQ.
    /// </summary>
    private static bool AvqDiffers(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return pair.a.Description == (string)pair.b.NO_SEQ && pair.a.Discount != pair.b.AVQ;
    }
    private static SejourRecord CreateAvqAnomaly(JoinedPair<DataRecord, HeaderRecord> pair)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = pair.a.Quantity,
        SeqFactNumber = pair.a.Priority,
        SeqNumber = pair.a.Description,
        SousSeqNumber = pair.a.Location,
        EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADUANQA=")
      };
    }
    /// <summary>
    /// Groups records on Quantity, Priority, Description and Location, the same four fields every
    /// anomaly copies, so a duplicate group maps onto one anomaly identity.
    /// </summary>
    private static CompositeKey2<int, int, string, string> GetDuplicateKey(DataRecord record)
    {
      return new CompositeKey2<int, int, string, string>(record.Quantity, record.Priority, record.Description, record.Location);
    }
    /// <summary>
    /// Counts each group once with Count(), and the filter and factory reuse that count.
    /// </summary>
    private static CountedGroup<IGrouping<CompositeKey2<int, int, string, string>, DataRecord>, int> CreateGroupCount(IGrouping<CompositeKey2<int, int, string, string>, DataRecord> group)
    {
      return new CountedGroup<IGrouping<CompositeKey2<int, int, string, string>, DataRecord>, int>(group, group.Count());
    }
    /// <summary>
    /// Groups of one are kept out; a group of three identical keys passes and yields a single
    /// anomaly, not three.
    /// </summary>
    private static bool HasMultipleGroupMembers(CountedGroup<IGrouping<CompositeKey2<int, int, string, string>, DataRecord>, int> counted)
    {
      return counted.DoublonsCount > 1;
    }
    /// <summary>
    /// Builds the anomaly from the group key rather than from any one member, since all members
    /// share those four values.
    /// </summary>
    private static SejourRecord CreateDuplicateAnomaly(CountedGroup<IGrouping<CompositeKey2<int, int, string, string>, DataRecord>, int> counted)
    {
      return new SejourRecord()
      {
        SeqEntryNumber = counted.g.Key.NO_SEQ_ENT,
        SeqFactNumber = counted.g.Key.NO_SEQ_FACT,
        SeqNumber = counted.g.Key.NO_SEQ,
        SousSeqNumber = counted.g.Key.NO_SOUS_SEQ,
        EventCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMAA=")
      };
    }
    /// <summary>
    /// The summary join matches anomaly rows to source records on SeqEntryNumber and Quantity
    /// alone. Several source rows can match, so IsSameSummaryGroup then narrows the result to rows
    /// with the same Priority.
    /// </summary>
    private static int GetSummaryEntryNumber(SejourRecord summary)
    {
      return summary.SeqEntryNumber;
    }
    private static int GetSourceDetailNumber(DataRecord record)
    {
      return record.Quantity;
    }
    private static JoinedPair<SejourRecord, DataRecord> PairSummaryWithSource(SejourRecord summary, DataRecord record)
    {
      return new JoinedPair<SejourRecord, DataRecord>(summary, record);
    }
    private static bool IsSameSummaryGroup(JoinedPair<SejourRecord, DataRecord> pair)
    {
      return pair.a.SeqFactNumber == pair.b.Priority;
    }
    /// <summary>
    /// Widens the key with Identifier, Description and Location from the source record, so
    /// anomalies for one entry and fact number split further by those source values.
    /// </summary>
    private static ExtendedKey<int, int, string, string, string> GetSummaryGroupKey(JoinedPair<SejourRecord, DataRecord> pair)
    {
      return new ExtendedKey<int, int, string, string, string>(pair.a.SeqEntryNumber, pair.a.SeqFactNumber, pair.b.Identifier, pair.b.Description, pair.b.Location);
    }
    /// <summary>
    /// Keeps only the anomaly side of the pair as the group element, discarding the source record
    /// once its fields are in the key.
    /// </summary>
    private static SejourRecord GetSummaryRow(JoinedPair<SejourRecord, DataRecord> pair)
    {
      return pair.a;
    }
    /// <summary>
    /// Identity projection that returns each group unchanged.
    /// </summary>
    private static IGrouping<ExtendedKey<int, int, string, string, string>, SejourRecord> SelectSummaryGroup(IGrouping<ExtendedKey<int, int, string, string, string>, SejourRecord> group)
    {
      return group;
    }
    /// <summary>
    /// Reads the entry and fact numbers back out of a group key, giving callers int values to order
    /// or compare groups by.
    /// </summary>
    private static int GetSummaryKeyEntryNumber(IGrouping<ExtendedKey<int, int, string, string, string>, SejourRecord> group)
    {
      return group.Key.NO_SEQ_ENT;
    }
    private static int GetSummaryKeyFactNumber(IGrouping<ExtendedKey<int, int, string, string, string>, SejourRecord> group)
    {
      return group.Key.NO_SEQ_FACT;
    }
    /// <summary>
    /// Both this method and GetSummaryDescription return the anomaly EventCode as a string.
    /// </summary>
    private static string GetSummaryCode(SejourRecord summary)
    {
      return (string)summary.EventCode;
    }
    private static string GetSummaryDescription(SejourRecord summary)
    {
      return (string)summary.EventCode;
    }
  }
}
