/*
 * Defines a set of stay consistency checks as static helpers that compare a stay-side DataRecord
 * with a reference SequenceRecord (or, in the last check, a HeaderRecord). Each check has the same
 * shape: a key selector for the stay (always Quantity), a key selector for the reference
 * (LineCount, or NO_SEQ_ENT for headers), a factory that wraps the two records in a JoinedPair, a
 * predicate that decides whether the pair is an anomaly, and a factory that builds a SejourRecord
 * for it. The predicates read the stay as First and the reference as Second. The anomaly records
 * differ only in their fixed EventCode.
 */
using QUATEVIA.API.PP.COMMUN;
using Accounts;
using Billing;
using Finance;
using Inner;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Stay supplier is compared with the sequence Note, both as strings.
        /// </summary>
        private static bool SexDiffers(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // The comparison is by value and case-sensitive. A null on only one side counts as a
            // difference, while two nulls do not.
            return pair.First.Supplier != (string)pair.Second.Note;
        }

        /// <summary>
        /// Every anomaly factory in this class copies the same four stay fields (Quantity,
        /// Priority, Description, Location) into the sequence identifiers and changes only the
        /// EventCode. Any new identifier must be added to each factory to stay consistent.
        /// </summary>
        private static SejourRecord CreateSexAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMgA=")
            };
        }

        /// <summary>
        /// Stay-side key for the entry-date check. Like every stay key here it is Quantity, so
        /// changing the join field means editing each check's selector separately.
        /// </summary>
        private static int GetEntryDateCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        /// <summary>
        /// Reference-side key taken from the sequence's LineCount. It is the counterpart of the
        /// stay's Quantity for every SequenceRecord check in this class.
        /// </summary>
        private static int GetEntryDateCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        /// <summary>
        /// Wraps the records without validation, with the stay as First and the sequence as Second.
        /// The predicates rely on that order.
        /// </summary>
        private static JoinedPair<DataRecord, SequenceRecord> PairForEntryDateCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool EntryDateDiffers(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // Unlike the exit-date check, this has no exemption for a default date. Any inequality
            // between the stay's ShipDate and the sequence's EndDate is flagged.
            return pair.First.ShipDate != pair.Second.EndDate;
        }

        private static SejourRecord CreateEntryDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADAAMwA=")
            };
        }

        private static int GetEntryModeCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetEntryModeCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForEntryModeCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool EntryModeDiffers(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // Tracking is compared with the sequence's Reference viewed as a string. As with
            // SexDiffers, a null on only one side counts as a difference.
            return pair.First.Tracking != (string)pair.Second.Reference;
        }

        private static SejourRecord CreateEntryModeAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADAANAA=")
            };
        }

        private static int GetExitDateCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetExitDateCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForExitDateCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool ExitDateDiffers(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // A stay whose ReceivedDate still holds Utils.DATE_FIN_DEFAUT is never flagged,
            // whatever the sequence's ExitDate. The && short-circuits, so ExitDate is only read
            // for stays with a real received date.
            return pair.First.ReceivedDate != Utils.DATE_FIN_DEFAUT && pair.First.ReceivedDate != pair.Second.ExitDate;
        }

        private static SejourRecord CreateExitDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADAANQA=")
            };
        }

        private static int GetExitModeCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetExitModeCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForExitModeCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool ExitModeDiffers(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // Same pattern as the exit-date check. A Channel equal to Utils.MODSOR_DEST_DEFAUT is
            // exempt, and otherwise it must match the sequence's Destination viewed as a string.
            return pair.First.Channel != Utils.MODSOR_DEST_DEFAUT && pair.First.Channel != (string)pair.Second.Destination;
        }

        private static SejourRecord CreateExitModeAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UwA2ADAANgA=")
            };
        }

        private static int GetFirstSequenceStartCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetFirstSequenceStartCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForFirstSequenceStartCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool FirstSequenceStartDiffersFromEntryDate(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // Only stay fields are used here; the paired sequence is ignored. If Units is an
            // integer, the division truncates, so 10003 and 19999 give 1 and are checked, while
            // 20001 gives 2 and is skipped. For the selected stays, StartDate must equal ShipDate.
            return pair.First.Units / 10000 == 1 && pair.First.StartDate != pair.First.ShipDate;
        }

        private static SejourRecord CreateFirstSequenceStartAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("RQA3ADAAMgA=")
            };
        }

        private static int GetLastSubSequenceCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetLastSubSequenceCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        /// <summary>
        /// Pair factory for the last-sub-sequence check. It uses the same stay-first order as every
        /// other pair factory.
        /// </summary>
        private static JoinedPair<DataRecord, SequenceRecord> PairForLastSubSequenceCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// Contact rows split between two checks on whether Units equals StatusCode. When they
        /// differ this check fires; when they are equal only LastSubSequenceEndDiffers can fire.
        /// Keep the two conditions complementary when editing either.
        /// </summary>
        private static bool LastSubSequenceDiffers(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // The Contact marker is the same decoded literal used by the other sub-sequence
            // checks. Units and StatusCode are compared exactly here, not by their ten-thousands
            // block as in LastSequenceEndDiffersFromExitDate.
            return pair.First.Contact == TextDecoder.DecodeBase64Unicode("MQA=") && !(pair.First.Units == pair.Second.StatusCode);
        }

        private static SejourRecord CreateLastSubSequenceAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UgA4ADAAMQA=")
            };
        }

        private static int GetEarlierSubSequenceEndCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetEarlierSubSequenceEndCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForEarlierSubSequenceEndCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool EarlierSubSequenceEndsOnExitDate(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // This is the inverse case of the two Contact-marker checks. A stay without the marker
            // whose PaidDate equals the sequence's ExitDate is flagged. A PaidDate of
            // Utils.DATE_FIN_DEFAUT is exempt even when ExitDate holds the same value.
            return pair.First.Contact != TextDecoder.DecodeBase64Unicode("MQA=") && pair.First.PaidDate == pair.Second.ExitDate && pair.First.PaidDate != Utils.DATE_FIN_DEFAUT;
        }

        private static SejourRecord CreateEarlierSubSequenceEndAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("UgA4ADAANQA=")
            };
        }

        private static int GetLastSequenceEndCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetLastSequenceEndCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForLastSequenceEndCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool LastSequenceEndDiffersFromExitDate(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // Here the marker is read from the sequence's Origin, not the stay's Contact. If Units
            // and StatusCode are integers, the division compares their ten-thousands blocks, so
            // Units 20005 and StatusCode 20017 both give 2 and pass. The pair is then flagged only
            // if EndDate is not the default and differs from ExitDate.
            return (string)pair.Second.Origin == TextDecoder.DecodeBase64Unicode("MQA=") && pair.First.EndDate != Utils.DATE_FIN_DEFAUT && pair.First.Units / 10000 == pair.Second.StatusCode / 10000 && pair.First.EndDate != pair.Second.ExitDate;
        }

        private static SejourRecord CreateLastSequenceEndAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("RQA3ADAAMwA=")
            };
        }

        private static int GetLastSubSequenceEndCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetLastSubSequenceEndCheckReferenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForLastSubSequenceEndCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        private static bool LastSubSequenceEndDiffers(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            // A pair passes only when PaidDate, EndDate and ExitDate are all equal. For example,
            // PaidDate = EndDate = X with ExitDate = Y fires through the second test. Unlike the
            // exit and earlier-end checks, a default date gets no exemption here.
            return pair.First.Contact == TextDecoder.DecodeBase64Unicode("MQA=") && pair.First.Units == pair.Second.StatusCode && (!(pair.First.PaidDate == pair.First.EndDate) || !(pair.First.PaidDate == pair.Second.ExitDate));
        }

        private static SejourRecord CreateLastSubSequenceEndAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return new SejourRecord
            {
                SeqEntryNumber = pair.First.Quantity,
                SeqFactNumber = pair.First.Priority,
                SeqNumber = pair.First.Description,
                SousSeqNumber = pair.First.Location,
                EventCode = TextDecoder.DecodeBase64Unicode("RQA3ADAANAA=")
            };
        }

        /// <summary>
        /// Stay-side key for the first-sub-sequence check. It is still Quantity, even though the
        /// reference side here is a header, not a sequence.
        /// </summary>
        private static int GetFirstSubSequenceStartCheckStayKey(DataRecord record)
        {
            return record.Quantity;
        }

        /// <summary>
        /// Headers are keyed by NO_SEQ_ENT, which is matched against the stay Quantity used by
        /// GetFirstSubSequenceStartCheckStayKey.
        /// </summary>
        private static int GetFirstSubSequenceStartCheckReferenceKey(HeaderRecord header)
        {
            return header.NO_SEQ_ENT;
        }
    }
}
