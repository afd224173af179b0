/*
 * Reads four input files into record arrays, runs matching and sorting stages over them, and
 * builds `outputRecords`. The list starts with one record per code on each LEG line, and anomaly
 * records from the checks are appended after those. `RunPipeline` must finish before
 * `ExecuteStages`, because each check reads `rpssRecords` or `stayReferences` and appends to
 * `outputRecords`. Parser, key, filter and factory delegates live in fields that are filled on
 * first use and reused on later runs. `EnsureInputFilesExist` gives a separate way to reject any
 * of the four paths that is empty or absent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Accounts;
using Customers;
using Finance;
using Inner;
using Orders;
using Reporting;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Each parsed LEG line adds one SejourRecord per entry in its LOF array, so a line with
        /// three codes adds three records and a line with an empty array adds none. The four
        /// identifiers are slices of ID at offsets 15, 20, 25 and 29 with widths 5, 5, 4 and 4, and
        /// every record from that line shares them.
        /// </summary>
        private void ReadLegacyRecords()
        {
            var lines = (IEnumerable<string>)ReadAllLinesWithEncoding(LegFile, GetDefaultEncoding());
            if (legLineParser == null)
                legLineParser = SplitLegLine;
            // Select is lazy, so the parser runs on each line only as the foreach below reaches
            // it.
            var legLines = lines.Select(legLineParser);

            string[] codes;
            foreach (var legLine in legLines)
            {
                var seqEntryNumber = ToInt32(SubstringOf(legLine.ID, 15, 5));
                var seqFactNumber = ToInt32(SubstringOf(legLine.ID, 20, 5));
                var seqNumber = (string)SubstringOf(legLine.ID, 25, 4);
                var sousSeqNumber = (string)SubstringOf(legLine.ID, 29, 4);

                codes = legLine.LOF;
                for (var i = 0; i < codes.Length; i++)
                {
                    var code = codes[i];
                    // Appends straight into outputRecords, which RunPipeline creates just before
                    // calling this method; a null list here would throw.
                    outputRecords.Add(new SejourRecord
                    {
                        SeqEntryNumber = seqEntryNumber,
                        SeqFactNumber = seqFactNumber,
                        SeqNumber = seqNumber,
                        SousSeqNumber = sousSeqNumber,
                        EventCode = TrimString(code)
                    });
                }
            }
        }
        private void RunPipeline()
        {
            // The reset runs before the isDirty test, so even a call that does nothing else clears
            // the count.
            ResetPageParseCount();

            // RunPipeline is a no-op once it has completed, until Process lets the caches go: isDirty
            // is set only at the very end, so a failed run leaves it false and the next call retries,
            // skipping any stage whose result field is already filled.
            if (isDirty)
                return;

            // ЧТЕНИЕ ФАЙЛОВ
            if (traRecords == null)
            {
                var traLines = (IEnumerable<string>)ReadAllLinesWithEncoding(TraFile, GetDefaultEncoding());
                if (traLineParser == null)
                    traLineParser = ParseTraLine;
                // OfType keeps only PageRecord results, so a line whose parser returns null or
                // another type is dropped without error.
                traRecords = traLines.Select(traLineParser).OfType<PageRecord>().ToArray();
            }
            if (anoRecords == null)
            {
                var anoLines = (IEnumerable<string>)ReadAllLinesWithEncoding(AnoFile, GetDefaultEncoding());
                if (anoLineParser == null)
                    anoLineParser = ParseAnoLine;
                anoRecords = anoLines.Select(anoLineParser).OfType<SummaryRecord>().ToArray();
            }
            if (rapssRecords == null)
            {
                var rapssLines = (IEnumerable<string>)ReadAllLinesWithEncoding(RapssFile, GetDefaultEncoding());
                if (rapssLineParser == null)
                    rapssLineParser = ParseRapssLine;
                rapssRecords = rapssLines.Select(rapssLineParser).OfType<ReportRecord>().ToArray();
            }

            // These three run in this fixed order, and each is skipped when the field tested
            // beside it is already set, so a retry resumes at the first unfinished stage.
            if (stayReferences == null)
                ProcessRecords();
            if (sequenceReferences == null)
                MatchEpisodes();
            if (rpssRecords == null)
                SortRecords();

            if (outputRecords == null)
            {
                // The list is created before ReadLegacyRecords because that method only adds to
                // it.
                outputRecords = new List<SejourRecord>();
                try
                {
                    ReadLegacyRecords();
                }
                catch
                {
                    // A failed read leaves no partial list, so the next run reads the file again.
                    outputRecords = null;
                    throw;
                }
            }

            isDirty = true;
        }
        /// <summary>
        /// Paths are checked in the order RAPSS, TRA, LEG, ANO. The first path that is empty or
        /// absent throws FileNotFoundException carrying that path and a fixed message.
        /// </summary>
        private void EnsureInputFilesExist()
        {
            if (IsNullOrEmptyString(RapssFile) || !FileExists(RapssFile))
                throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAFIAQQBQAFMAUwAgAG4AbwBuACAAdAByAG8AdQB2AOkA"), RapssFile);
            if (IsNullOrEmptyString(TraFile) || !FileExists(TraFile))
                throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAFQAUgBBACAAbgBvAG4AIAB0AHIAbwB1AHYA6QA="), TraFile);
            if (IsNullOrEmptyString(LegFile) || !FileExists(LegFile))
                throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAEwARQBHACAAbgBvAG4AIAB0AHIAbwB1AHYA6QA="), LegFile);
            if (IsNullOrEmptyString(AnoFile) || !FileExists(AnoFile))
                throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAEEATgBPACAAbgBvAG4AIAB0AHIAbwB1AHYA6QA="), AnoFile);
        }
        /// <summary>
        /// The order of these calls fixes the order in which anomaly records follow the LEG records
        /// in outputRecords.
        /// </summary>
        private void ExecuteStages()
        {
            AppendIppAnomalies();
            AppendBirthDateAnomalies();

            AppendSexAnomalies();
            AppendEntryDateAnomalies();
            AppendEntryModeAnomalies();
            AppendExitDateAnomalies();
            AppendExitModeAnomalies();
            AppendDuplicateAnomalies();
            AppendFirstSequenceStartAnomalies();

            AppendLastSubSequenceAnomalies();
            AppendLastSequenceEndAnomalies();
            AppendLastSubSequenceEndAnomalies();

            AppendExitAfterPeriodAnomalies();

            AppendSequenceStartAnomalies();
            AppendSequenceEndAnomalies();
            AppendMppAnomalies();
            AppendMpaAnomalies();

            AppendIkAnomalies();
            AppendAvqAnomalies();
            AppendFirstSubSequenceStartAnomalies();

            AppendSequenceEndAfterPeriodAnomalies();

            AppendEarlierSubSequenceEndAnomalies();
            AppendSequenceOrderAnomalies();
            AppendBlankExitModeAnomalies();
        }

        private void AppendExitAfterPeriodAnomalies()
        {
            // Yields one anomaly per rpss record that passes ExitsAfterPeriod; AddRange enumerates
            // the query at once, so the records are built during this call.
            var stays = rpssRecords.Where(p => ExitsAfterPeriod(p));
            if (exitAfterPeriodAnomaly == null)
                exitAfterPeriodAnomaly = CreateExitAfterPeriodAnomaly;
            var records = stays.Select(exitAfterPeriodAnomaly);

            outputRecords.AddRange(records);
        }
        private void AppendSequenceEndAfterPeriodAnomalies()
        {
            // Same shape as the exit check, but the test is SequenceEndsAfterPeriod.
            var stays = rpssRecords.Where(p => SequenceEndsAfterPeriod(p));
            if (sequenceEndAfterPeriodAnomaly == null)
                sequenceEndAfterPeriodAnomaly = CreateSequenceEndAfterPeriodAnomaly;
            var records = stays.Select(sequenceEndAfterPeriodAnomaly);

            outputRecords.AddRange(records);
        }
        private void AppendIppAnomalies()
        {
            if (ippCheckStayKey == null)
                ippCheckStayKey = GetIppCheckStayKey;
            if (ippCheckReferenceKey == null)
                ippCheckReferenceKey = GetIppCheckReferenceKey;
            if (ippCheckPair == null)
                ippCheckPair = PairForIppCheck;
            // Inner join on the two key functions: a stay with no matching reference yields
            // nothing, and a stay whose key matches two references yields two pairs, so it can
            // produce two anomalies.
            var joined = rpssRecords.Join(
                stayReferences,
                ippCheckStayKey,
                ippCheckReferenceKey,
                ippCheckPair);

            if (ippCheckFilter == null)
                ippCheckFilter = IppDiffers;
            // Only pairs for which IppDiffers returns true go on to become anomaly records.
            var matched = joined.Where(ippCheckFilter);

            if (ippAnomaly == null)
                ippAnomaly = CreateIppAnomaly;
            var records = matched.Select(ippAnomaly);

            outputRecords.AddRange(records);
        }
        private void AppendBirthDateAnomalies()
        {
            if (birthDateCheckStayKey == null)
                birthDateCheckStayKey = GetBirthDateCheckStayKey;
            if (birthDateCheckReferenceKey == null)
                birthDateCheckReferenceKey = GetBirthDateCheckReferenceKey;
            if (birthDateCheckPair == null)
                birthDateCheckPair = PairForBirthDateCheck;
            // Same join, filter and project shape as the IPP check, using the birth-date key,
            // pair, filter and factory delegates instead.
            var joined = rpssRecords.Join(
                stayReferences,
                birthDateCheckStayKey,
                birthDateCheckReferenceKey,
                birthDateCheckPair);

            if (birthDateCheckFilter == null)
                birthDateCheckFilter = BirthDateDiffers;
            var matched = joined.Where(birthDateCheckFilter);

            if (birthDateAnomaly == null)
                birthDateAnomaly = CreateBirthDateAnomaly;
            var records = matched.Select(birthDateAnomaly);

            outputRecords.AddRange(records);
        }
    }
}
