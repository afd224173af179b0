/*
 * Loads several input files into cached record arrays, turns each line of LegFile into one trailer
 * record per listed code, then joins those records to rpssRecords by stay number and writes one
 * grouped line per stay, sequence and sub-sequence to a result file and a companion log file.
 * LoadData fills each cache only while it is still null and sets isLoaded last, so a failed load
 * can be retried without rereading what already succeeded. ReadLegErrors appends to output, which
 * LoadData creates first, and WriteResults reads output and rpssRecords, so it needs a completed
 * load. The parsing, key and projection delegates are each created on first use and then reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        /// <summary>
        /// Each line of LegFile becomes a LegLine whose ID holds two numeric fields and whose LOF
        /// holds a list of codes, and every code yields one record appended to output. A line with
        /// an empty code list adds nothing. output must already be a List, which LoadData creates
        /// just before calling this.
        /// </summary>
        private void ReadLegErrors()
        {
            object lines = ReadAllLinesWithEncoding(LegFile, GetDefaultEncoding());
            if (LegLineSelector == null)
            {
                // A selector assigned beforehand is kept; ParseLine is used only when none was
                // set.
                LegLineSelector = new Func<string, LegLine<string, string[]>>(ParseLine);
            }
            IEnumerable<LegLine<string, string[]>> legLines = ((IEnumerable<string>)lines).Select(LegLineSelector);
            foreach (LegLine<string, string[]> legLine in legLines)
            {
                // The ID is read as two fixed-width fields placed back to back: five characters
                // from offset 15 into StayNumber, then eight from offset 20 into SeqSousSeqNumber.
                int recordCount = ParseInt(SubstringText(legLine.ID, 15, 5));
                int hashTotal = ParseInt(SubstringText(legLine.ID, 20, 8));
                string[] codes = legLine.LOF;
                // All records built from one line share the same StayNumber and SeqSousSeqNumber;
                // only ErrorCode differs, taken from each code after TrimText.
                for (int i = 0; i < codes.Length; i++)
                {
                    string code = codes[i];
                    TrailerRecordLayout.TrailerRecord record = new TrailerRecordLayout.TrailerRecord();
                    record.StayNumber = recordCount;
                    record.SeqSousSeqNumber = hashTotal;
                    record.ErrorCode = TrimText(code);
                    ((List<TrailerRecordLayout.TrailerRecord>)output).Add(record);
                }
            }
        }

        private void LoadData()
        {
            // The reset runs before the isLoaded check, so it happens on every call, even when
            // nothing is reloaded.
            ResetBatchParseCount();
            if (isLoaded)
            {
                return;
            }
            if (traRecords == null)
            {
                object traLines = ReadAllLinesWithEncoding(TraFile, GetDefaultEncoding());
                if (TraLineParser == null)
                {
                    TraLineParser = new Func<string, Entries.BatchRecord>(ParseTraLine);
                }
                // OfType drops null results, so a parser that returns null for a line skips that
                // line instead of storing a null entry.
                traRecords = ((IEnumerable<string>)traLines).Select(TraLineParser).OfType<Entries.BatchRecord>().ToArray();
            }
            if (anoRecords == null)
            {
                object anoLines = ReadAllLinesWithEncoding(AnoFile, GetDefaultEncoding());
                if (AnoRecordSelector == null)
                {
                    AnoRecordSelector = new Func<string, Customers.SummaryRecord>(ParseAnoLine);
                }
                anoRecords = ((IEnumerable<string>)anoLines).Select(AnoRecordSelector).OfType<Customers.SummaryRecord>().ToArray();
            }
            if (rapssRecords == null)
            {
                object rapssLines = ReadAllLinesWithEncoding(RapssFile, GetDefaultEncoding());
                if (RapssRecordSelector == null)
                {
                    RapssRecordSelector = new Func<string, Records.ExtendedRecord>(ParseRapssLine);
                }
                rapssRecords = ((IEnumerable<string>)rapssLines).Select(RapssRecordSelector).OfType<Records.ExtendedRecord>().ToArray();
            }
            // These three steps run after the parsed arrays above, and each runs only while its
            // own field is still null.
            if (stayReferences == null)
            {
                AlimenteSejours();
            }
            if (sequenceReferences == null)
            {
                AlimenteSequences();
            }
            if (rpssRecords == null)
            {
                AlimenteExDg();
            }
            if (output == null)
            {
                // output is created before ReadLegErrors because that method appends to it through
                // a cast to List.
                output = new List<TrailerRecordLayout.TrailerRecord>();
                try
                {
                    ReadLegErrors();
                }
                catch
                {
                    // A failed read leaves no partial list, so the next load reads the file again.
                    output = null;
                    throw;
                }
            }
            // Set only after every step succeeds, so any exception above leaves isLoaded false and
            // the next call resumes at the first cache that is still null.
            isLoaded = true;
        }

        /// <summary>
        /// The four input paths are checked in the order Rapss, Tra, Leg, Ano. The first one that
        /// is empty or absent raises FileNotFoundException with that path as its FileName, and the
        /// paths after it are not checked.
        /// </summary>
        private void CheckFiles()
        {
            try
            {
                if (IsNullOrEmptyText(RapssFile) || !FileExists(RapssFile))
                {
                    throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAFIAQQBQAFMAUwAgAG4AbwBuACAAdAByAG8AdQB2AOkA"), RapssFile);
                }
                if (IsNullOrEmptyText(TraFile) || !FileExists(TraFile))
                {
                    throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAFQAUgBBACAAbgBvAG4AIAB0AHIAbwB1AHYA6QA="), TraFile);
                }
                if (IsNullOrEmptyText(LegFile) || !FileExists(LegFile))
                {
                    throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAEwARQBHACAAbgBvAG4AIAB0AHIAbwB1AHYA6QA="), LegFile);
                }
                if (IsNullOrEmptyText(AnoFile) || !FileExists(AnoFile))
                {
                    throw new FileNotFoundException(TextDecoder.DecodeBase64Unicode("RgBpAGMAaABpAGUAcgAgAEEATgBPACAAbgBvAG4AIAB0AHIAbwB1AHYA6QA="), AnoFile);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Both files are opened with the append flag false, so existing content is overwritten.
        /// The log path is formatted from ResultFile, and every group is written to both writers.
        /// </summary>
        private void WriteResults()
        {
            StreamWriter writer = null;
            StreamWriter logWriter = null;
            try
            {
                writer = new StreamWriter(ResultFile, false, (Encoding)GetDefaultEncoding());
                logWriter = new StreamWriter((string)FormatText(TextDecoder.DecodeBase64Unicode("ewAwAH0ALgBsAG8AZwAuAHQAeAB0AA=="), ResultFile), false, (Encoding)GetDefaultEncoding());

                if (LineStayNumber == null)
                {
                    LineStayNumber = new Func<TrailerRecordLayout.TrailerRecord, int>(GetLineStayNumber);
                }
                if (RecordStayNumber == null)
                {
                    RecordStayNumber = new Func<Ordering.FullRecord, int>(GetRecordStayNumber);
                }
                if (LineRecordPair == null)
                {
                    LineRecordPair = new Func<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord, JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord>>(PairLines);
                }
                // Inner join on stay number: trailer records with no matching entry in rpssRecords
                // are dropped, and a stay number found on several entries yields one pair per
                // match.
                IEnumerable<JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord>> pairs = ((IEnumerable<TrailerRecordLayout.TrailerRecord>)output).Join((IEnumerable<Ordering.FullRecord>)rpssRecords, LineStayNumber, RecordStayNumber, LineRecordPair);

                if (SameSequenceKeyFilter == null)
                {
                    SameSequenceKeyFilter = new Func<JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord>, bool>(MatchesSequenceKey);
                }
                if (ResultGroupKey == null)
                {
                    ResultGroupKey = new Func<JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord>, Composite<int, int, string, string, string>>(BuildSequenceKey);
                }
                if (ResultLine == null)
                {
                    ResultLine = new Func<JoinedPair<TrailerRecordLayout.TrailerRecord, Ordering.FullRecord>, TrailerRecordLayout.TrailerRecord>(SelectLine);
                }
                if (ResultGroup == null)
                {
                    ResultGroup = new Func<IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord>, IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord>>(PassThroughGroup);
                }
                if (ResultGroupStayNumber == null)
                {
                    ResultGroupStayNumber = new Func<IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord>, int>(GetKeyStayNumber);
                }
                if (ResultGroupSequence == null)
                {
                    ResultGroupSequence = new Func<IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord>, string>(GetSequence);
                }
                if (ResultGroupSubSequence == null)
                {
                    ResultGroupSubSequence = new Func<IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord>, string>(GetSubSequence);
                }
                // Pairs rejected by MatchesSequenceKey are removed and the remaining lines are
                // grouped under a five-part key. Groups are sorted by stay number, then by
                // sequence and sub-sequence compared as strings, so "10" sorts before "9".
                IEnumerable<IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord>> groups = pairs
                    .Where(SameSequenceKeyFilter)
                    .GroupBy(ResultGroupKey, ResultLine)
                    .Select(ResultGroup)
                    .Distinct()
                    .OrderBy(ResultGroupStayNumber)
                    .ThenBy(ResultGroupSequence)
                    .ThenBy(ResultGroupSubSequence);

                foreach (IGrouping<Composite<int, int, string, string, string>, TrailerRecordLayout.TrailerRecord> group in groups)
                {
                    // The result line holds Period and NO_SEJ, each passed through PadLeftText
                    // with '0' at widths 2 and 5, and ends with the number of distinct error codes
                    // in the group. Repeated codes coming from duplicate join matches are
                    // therefore counted once.
                    object[] resultArgs = new object[7];
                    resultArgs[0] = Finess;
                    resultArgs[1] = PadLeftText(Period.ToString(), 2, '0');
                    resultArgs[2] = Year;
                    resultArgs[3] = PadLeftText(group.Key.NO_SEJ.ToString(), 5, '0');
                    resultArgs[4] = group.Key.NO_SEQ;
                    resultArgs[5] = group.Key.NO_SOUS_SEQ;
                    if (ResultErrorCode == null)
                    {
                        ResultErrorCode = new Func<TrailerRecordLayout.TrailerRecord, string>(GetLineText);
                    }
                    resultArgs[6] = group.Select(ResultErrorCode).Distinct().Count();
                    WriteFormattedArgs(writer, TextDecoder.DecodeBase64Unicode(""), resultArgs);

                    // The log line differs from the result line in two fields: its stay field
                    // takes NO_SEJ_HAD without padding, and its distinct count uses GetLineValue
                    // instead of GetLineText.
                    object[] logArgs = new object[7];
                    logArgs[0] = Finess;
                    logArgs[1] = PadLeftText(Period.ToString(), 2, '0');
                    logArgs[2] = Year;
                    logArgs[3] = group.Key.NO_SEJ_HAD;
                    logArgs[4] = group.Key.NO_SEQ;
                    logArgs[5] = group.Key.NO_SOUS_SEQ;
                    if (LogErrorCode == null)
                    {
                        LogErrorCode = new Func<TrailerRecordLayout.TrailerRecord, string>(GetLineValue);
                    }
                    logArgs[6] = group.Select(LogErrorCode).Distinct().Count();
                    WriteFormattedArgs(logWriter, TextDecoder.DecodeBase64Unicode(""), logArgs);

                    if (BoxedErrorCode == null)
                    {
                        BoxedErrorCode = new Func<TrailerRecordLayout.TrailerRecord, CodeBox<string>>(WrapError);
                    }
                    // Codes are wrapped, deduplicated and written to both writers in order of
                    // their code value, after the group's header line.
                    IEnumerable<CodeBox<string>> codes = group.Select(BoxedErrorCode).Distinct();
                    if (BoxedErrorCodeValue == null)
                    {
                        BoxedErrorCodeValue = new Func<CodeBox<string>, string>(GetErrorCode);
                    }
                    foreach (CodeBox<string> code in codes.OrderBy(BoxedErrorCodeValue))
                    {
                        WriteFormattedValue(writer, TextDecoder.DecodeBase64Unicode("OwB7ADAAfQA="), code.CODE_ERR);
                        WriteFormattedValue(logWriter, TextDecoder.DecodeBase64Unicode("OwB7ADAAfQA="), code.CODE_ERR);
                    }
                    // The blank line closes the group on each writer, so every group ends with its
                    // own line break.
                    WriteEmptyLine(writer);
                    WriteEmptyLine(logWriter);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Each writer is closed on its own null check, so if opening the log writer
                // throws, the result writer that was opened before it is still closed.
                if (writer != null)
                {
                    CloseWriter(writer);
                }
                if (logWriter != null)
                {
                    CloseWriter(logWriter);
                }
            }
        }
    }
}
