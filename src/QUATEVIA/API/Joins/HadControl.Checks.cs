/*
 * Checks sequence records against stay references and against each other, and adds one anomaly
 * record to the shared output list for each rule a record breaks. The join-based checks pair
 * records with references, keep the pairs that break a rule, and build one anomaly per pair. The
 * duplicate check groups records by key. The ordering check walks the record array in order and
 * compares each record with the one before it.
 */
using System.Collections.Generic;
using System.Linq;
using QUATEVIA.API.PP.COMMUN;
using TrailerRecordLayout;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        /// <summary>
        /// Join is an inner join, so a record with no matching reference is never checked. A record
        /// that matches several references is checked once per match.
        /// </summary>
        private void AppendLastSequenceEndAnomalies()
        {
            var entries = ((IEnumerable<Ordering.FullRecord>)rpssRecords)
                .Join((IEnumerable<Keys.LineRecord>)stayReferences, GetLastSequenceEndCheckStayKey, GetLastSequenceEndCheckReferenceKey, PairForLastSequenceEndCheck)
                .Where(LastSequenceEndDiffersFromExitDate)
                .Select(CreateLastSequenceEndAnomaly);

            ((List<TrailerRecord>)output).AddRange(entries);
        }

        /// <summary>
        /// Builds one anomaly per key group that passes the member filter, not one per extra
        /// record. Three records sharing a key give a single anomaly.
        /// </summary>
        private void AppendDuplicateAnomalies()
        {
            var entries = ((IEnumerable<Ordering.FullRecord>)rpssRecords)
                .GroupBy(CreateSequenceKey)
                .Select(CountGroupMembers)
                .Where(HasMultipleMembers)
                .Select(CreateDuplicateAnomaly);

            ((List<TrailerRecord>)output).AddRange(entries);
        }

        private void AppendLastSubSequenceEndAnomalies()
        {
            var entries = ((IEnumerable<Ordering.FullRecord>)rpssRecords)
                .Join((IEnumerable<Keys.LineRecord>)stayReferences, GetLastSubSequenceEndCheckStayKey, GetLastSubSequenceEndCheckReferenceKey, PairForLastSubSequenceEndCheck)
                .Where(LastSubSequenceEndDiffers)
                .Select(CreateLastSubSequenceEndAnomaly);

            ((List<TrailerRecord>)output).AddRange(entries);
        }

        private void AppendBlankExitModeAnomalies()
        {
            var entries = ((IEnumerable<Ordering.FullRecord>)rpssRecords)
                .Join((IEnumerable<Keys.LineRecord>)stayReferences, GetBlankExitModeCheckStayKey, GetBlankExitModeCheckReferenceKey, PairForBlankExitModeCheck)
                .Where(LastSubSequenceHasBlankExitMode)
                .Select(CreateBlankExitModeAnomaly);

            ((List<TrailerRecord>)output).AddRange(entries);
        }

        /// <summary>
        /// Each check looks only at the previous record's state. Records with the same Count must
        /// therefore sit next to each other in Checksum order.
        /// </summary>
        private void AppendSequenceOrderAnomalies()
        {
            var results = (List<TrailerRecord>)output;
            // The -999 sentinels make the first record start a new group, unless its Count is
            // -999.
            var previousChecksum = -999;
            var expectedOpening = Utils.DATE_DEB_DEFAUT;
            var closing = Utils.DATE_FIN_DEFAUT;
            var expectedSequence = -999;
            var expectedValidFrom = Utils.DATE_DEB_DEFAUT;
            var validTo = Utils.DATE_FIN_DEFAUT;
            var firstInGroup = true;
            var currentCount = -999;
            var period = -999;
            // The cast throws InvalidCastException unless rpssRecords holds an array.
            var records = (Ordering.FullRecord[])rpssRecords;

            for (var index = 0; index < records.Length; index++)
            {
                var record = records[index];

                if (record.Count != currentCount)
                {
                    firstInGroup = true;
                    currentCount = record.Count;
                    // Checksum packs a period and a sequence: 20003 gives period 2 and sequence 3.
                    period = record.Checksum / 10000;
                    expectedOpening = record.OpeningDate;
                    closing = record.ClosingDate;
                    expectedSequence = record.Checksum % 10000;
                    validTo = record.ValidTo;
                }

                // This is never true for a group's first record, because period was just set from
                // that record.
                if (record.Checksum / 10000 != period)
                {
                    // The previous record's ValidTo must equal its period's closing date. The
                    // anomaly carries the previous record's Checksum.
                    if (DatesDiffer(validTo, closing))
                    {
                        results.Add(new TrailerRecord
                        {
                            StayNumber = record.Count,
                            SeqSousSeqNumber = previousChecksum,
                            ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAAOAA=")
                        });
                    }

                    // A new period must restart at sequence 1 and open the day after the previous
                    // closing date.
                    period++;
                    expectedSequence = 1;
                    expectedOpening = closing.AddDays(1d);

                    if (period > 1)
                    {
                        // For example, period 1 followed by period 3 compares 3 with 2 and is
                        // reported.
                        if (record.Checksum / 10000 != period)
                        {
                            results.Add(new TrailerRecord
                            {
                                StayNumber = record.Count,
                                SeqSousSeqNumber = record.Checksum,
                                ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAAMAA=")
                            });
                        }

                        if (DatesDiffer(record.OpeningDate, expectedOpening))
                        {
                            results.Add(new TrailerRecord
                            {
                                StayNumber = record.Count,
                                SeqSousSeqNumber = record.Checksum,
                                ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAAMQA=")
                            });
                        }
                    }

                    // A jump is reported once: the later records of the same period follow on it.
                    period = record.Checksum / 10000;
                    closing = record.ClosingDate;
                }

                expectedValidFrom = validTo.AddDays(1d);

                // The first record of each Count group sets the baseline and is never checked
                // itself.
                if (!firstInGroup)
                {
                    if (record.Checksum % 10000 != expectedSequence)
                    {
                        results.Add(new TrailerRecord
                        {
                            StayNumber = record.Count,
                            SeqSousSeqNumber = record.Checksum,
                            ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAANQA=")
                        });
                    }

                    // A record must be processed the day after the previous record's ValidTo. A
                    // ValidTo of 31 March expects 1 April.
                    if (DatesDiffer(record.ProcessedDate, expectedValidFrom))
                    {
                        results.Add(new TrailerRecord
                        {
                            StayNumber = record.Count,
                            SeqSousSeqNumber = record.Checksum,
                            ErrorCode = TextDecoder.DecodeBase64Unicode("RQA3ADAANgA=")
                        });
                    }
                }

                // After sequence 4, the next record is expected to have sequence 5.
                expectedSequence++;
                validTo = record.ValidTo;
                firstInGroup = false;
                previousChecksum = record.Checksum;
            }
        }
    }
}
