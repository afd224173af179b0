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
        private static bool SupplierDiffersFromNote(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.Supplier != (string)pair.Second.Note;
        }

        /// <summary>
        /// Every anomaly builder copies the same four identifiers from the stay side only. The
        /// builders differ only in EventCode, so each check is identified downstream by its code
        /// alone.
        /// </summary>
        private static SejourRecord CreateSupplierAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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
        /// Each check joins a stay's Quantity to a sequence's LineCount. Every check has its own
        /// selector pair, so changing one key affects only that check.
        /// </summary>
        private static int GetShipDateCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetShipDateCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForShipDateCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// ShipDate is compared with EndDate with no default-date exclusion, unlike the received,
        /// paid and end date checks.
        /// </summary>
        private static bool ShipDateDiffersFromEndDate(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.ShipDate != pair.Second.EndDate;
        }

        private static SejourRecord CreateShipDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetTrackingCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetTrackingCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForTrackingCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// Tracking is compared directly with Reference. There is no default-value exclusion here.
        /// </summary>
        private static bool TrackingDiffersFromReference(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.Tracking != (string)pair.Second.Reference;
        }

        private static SejourRecord CreateTrackingAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetReceivedDateCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetReceivedDateCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForReceivedDateCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// A ReceivedDate still at the default end date is treated as not set and is never compared
        /// with ExitDate.
        /// </summary>
        private static bool ReceivedDateDiffersFromExitDate(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.ReceivedDate != Utils.DATE_FIN_DEFAUT && pair.First.ReceivedDate != pair.Second.ExitDate;
        }

        private static SejourRecord CreateReceivedDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetChannelCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetChannelCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForChannelCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// A Channel still at the default destination value is skipped rather than reported as a
        /// mismatch.
        /// </summary>
        private static bool ChannelDiffersFromDestination(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.Channel != Utils.MODSOR_DEST_DEFAUT && pair.First.Channel != (string)pair.Second.Destination;
        }

        private static SejourRecord CreateChannelAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetStartDateCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetStartDateCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForStartDateCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// Integer division keeps only the ten-thousands part, so this holds for Units 10000 to
        /// 19999. For example 10523 / 10000 = 1, while 9999 / 10000 = 0. Only the stay record is
        /// read, so the joined sequence plays no part in the result.
        /// </summary>
        private static bool StartDateDiffersFromShipDate(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.Units / 10000 == 1 && pair.First.StartDate != pair.First.ShipDate;
        }

        private static SejourRecord CreateStartDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetContactUnitsCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetContactUnitsCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForContactUnitsCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// Contact rows split between two checks on whether Units equals StatusCode. When they
        /// differ this check fires; when they are equal only ContactDatesInconsistent can fire.
        /// Keep the two conditions complementary when editing either.
        /// </summary>
        private static bool ContactUnitsDifferFromStatus(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.Contact == TextDecoder.DecodeBase64Unicode("MQA=") && !(pair.First.Units == pair.Second.StatusCode);
        }

        private static SejourRecord CreateContactUnitsAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetPaidDateCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetPaidDateCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForPaidDateCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// Unlike the other predicates, this one flags a match rather than a difference. It applies
        /// only to rows whose Contact is not the coded value, and a PaidDate left at the default
        /// end date never counts as a match.
        /// </summary>
        private static bool PaidDateMatchesExitDateWithoutContact(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.Contact != TextDecoder.DecodeBase64Unicode("MQA=") && pair.First.PaidDate == pair.Second.ExitDate && pair.First.PaidDate != Utils.DATE_FIN_DEFAUT;
        }

        private static SejourRecord CreatePaidDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetEndDateCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetEndDateCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForEndDateCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// Integer division compares only the ten-thousands part of Units and StatusCode. For
        /// example 10523 / 10000 = 1 and 10999 / 10000 = 1, so these pass the units test even
        /// though the full values differ. The check also needs the sequence Origin to be the coded
        /// value and an EndDate other than the default.
        /// </summary>
        private static bool EndDateDiffersFromExitDate(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return (string)pair.Second.Origin == TextDecoder.DecodeBase64Unicode("MQA=") && pair.First.EndDate != Utils.DATE_FIN_DEFAUT && pair.First.Units / 10000 == pair.Second.StatusCode / 10000 && pair.First.EndDate != pair.Second.ExitDate;
        }

        private static SejourRecord CreateEndDateAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetContactDatesCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        private static int GetContactDatesCheckSequenceKey(SequenceRecord sequence)
        {
            return sequence.LineCount;
        }

        private static JoinedPair<DataRecord, SequenceRecord> PairForContactDatesCheck(DataRecord record, SequenceRecord sequence)
        {
            return new JoinedPair<DataRecord, SequenceRecord>(record, sequence);
        }

        /// <summary>
        /// Passes only when PaidDate, EndDate and ExitDate are all equal. A mismatch between any
        /// two of them flags the pair, but only for contact rows whose Units equal StatusCode
        /// exactly.
        /// </summary>
        private static bool ContactDatesInconsistent(JoinedPair<DataRecord, SequenceRecord> pair)
        {
            return pair.First.Contact == TextDecoder.DecodeBase64Unicode("MQA=") && pair.First.Units == pair.Second.StatusCode && (!(pair.First.PaidDate == pair.First.EndDate) || !(pair.First.PaidDate == pair.Second.ExitDate));
        }

        private static SejourRecord CreateContactDatesAnomaly(JoinedPair<DataRecord, SequenceRecord> pair)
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

        private static int GetHeaderCheckRecordKey(DataRecord record)
        {
            return record.Quantity;
        }

        /// <summary>
        /// Headers are keyed by NO_SEQ_ENT, which is matched against the stay Quantity used by
        /// GetHeaderCheckRecordKey.
        /// </summary>
        private static int GetHeaderKey(HeaderRecord header)
        {
            return header.NO_SEQ_ENT;
        }
    }
}
