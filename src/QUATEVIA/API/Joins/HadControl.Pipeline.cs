/*
 * Produces anomaly lines from stay records and a rewritten copy of the source file. RunChecks
 * calls a fixed series of checks, and each check appends TrailerRecord lines to the shared output
 * list. Several checks join rpssRecords with stayReferences and keep the pairs whose values
 * differ. WriteRapssCopy then joins output with traRecords, keeps the non-blocking errors, and
 * rewrites the matching source lines while copying every other line unchanged. Output has to be
 * filled before WriteRapssCopy runs, because its join reads it.
 */
using QUATEVIA.API.PP.COMMUN;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using TrailerRecordLayout;

namespace QUATEVIA.API.Joins
{
    public partial class HadControl : IHadController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteRapssCopy()
        {
            StreamReader fi = null;
            StreamWriter fo = null;
            try
            {
                // Reader and writer take their encoding from the same UTF8NoBOMEntteAnsi7bits
                // call, so copied lines are written back with the encoding used to read them.
                fi = new StreamReader(RapssFile, (Encoding)UTF8NoBOMEntteAnsi7bits());
                // The target path comes from formatting RapssFile into a decoded pattern; false
                // means an existing file at that path is overwritten rather than appended to.
                fo = new StreamWriter((string)FormatText(TextDecoder.DecodeBase64Unicode("ewAwAH0ALgBkAGUAZgAuAHQAeAB0AA=="), RapssFile), false, (Encoding)UTF8NoBOMEntteAnsi7bits());
                // This is an inner join, so output records with no matching traRecords entry produce
                // nothing.
                var erreurs = (from e in (IEnumerable<TrailerRecord>)output join f in (IEnumerable<Entries.BatchRecord>)traRecords on GetLineIndex(e) equals GetDetailNumber(f) select PairLineDetail(e, f)).Where(IsActiveDetail).Select(BuildErrorLine);
                // ToList runs the lazy join once and yields the 1-based numbers of the source
                // lines to rewrite; duplicates do no harm because only membership is tested.
                List<int> indexe = erreurs.Where(IsNotBlockingError).Select(WrapLineNumber).Select(GetLineNumber).ToList();
                string lignesholder = (string)ReadTextLine(fi);
                int j = 0;
                while (lignesholder != null)
                {
                    // j is incremented before the test, so the first line read is number 1,
                    // matching the line numbers taken from the errors.
                    j++;
                    // IndexOf scans the whole list for every input line, so the cost grows with
                    // the number of lines times the number of errors.
                    if (indexe.IndexOf(j) > -1)
                    {
                        // The two counts sit at fixed positions: two characters at offset 104 and
                        // three at offset 132, each converted with 0 passed as the default.
                        int gpm2 = Utils.SafeConvert<int>((string)SubstringText(lignesholder, 104, 2), 0);
                        int lpp = Utils.SafeConvert<int>((string)SubstringText(lignesholder, 132, 3), 0);
                        // The one-character count follows a variable area of gpm2 six-character
                        // entries and lpp seventeen-character entries plus 12. For example, gpm2=2
                        // and lpp=1 put it at 135+12+17+12=176.
                        int ppi = Utils.SafeConvert<int>((string)SubstringText(lignesholder, 135 + gpm2 * 6 + lpp * 17 + 12, 1), 0);
                        // The kept prefix runs through that count, then ppi five-character
                        // entries, then 2 more characters. With the example above and ppi=3 the
                        // prefix is 176+1+15+2=194 characters, and anything after it is dropped.
                        WriteFormattedLine(fo, TextDecoder.DecodeBase64Unicode("ewAwAH0AOQA5ADkAOQA5ADkAOQAxADkAOQAwADAAMAA="), SubstringText(lignesholder, 0, 135 + gpm2 * 6 + lpp * 17 + 12 + 1 + ppi * 5 + 2));
                    }
                    else
                    {
                        WriteTextLine(fo, lignesholder);
                    }
                    lignesholder = (string)ReadTextLine(fi);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Both streams are closed here even when reading, the join or a write throws; the
                // catch above only rethrows.
                if (fi != null) CloseReader(fi);
                if (fo != null) CloseWriter(fo);
            }
        }

        /// <summary>
        /// Each call appends to output, so this order fixes the order of lines in output; an
        /// exception in any check stops the remaining checks and propagates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RunChecks()
        {
            try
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
                AppendSequenceEndAfterPeriodAnomalies();
                AppendEarlierSubSequenceEndAnomalies();
                AppendSequenceStartAnomalies();
                AppendSequenceEndAnomalies();
                AppendMppAnomalies();
                AppendMpaAnomalies();
                AppendIkAnomalies();
                AppendAvqAnomalies();
                AppendFirstSubSequenceStartAnomalies();
                AppendSequenceOrderAnomalies();
                AppendBlankExitModeAnomalies();
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendExitAfterPeriodAnomalies()
        {
            try
            {
                // The query runs inside AddRange and produces one line per record where
                // ExitsAfterPeriod holds; the cast fails if output is not a List<TrailerRecord>.
                IEnumerable<TrailerRecord> lignes = from r in (IEnumerable<Ordering.FullRecord>)rpssRecords where ExitsAfterPeriod(r) select CreateExitAfterPeriodAnomaly(r);
                ((List<TrailerRecord>)output).AddRange(lignes);
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendSequenceEndAfterPeriodAnomalies()
        {
            try
            {
                // Records outside the period are dropped; the rest are appended after the lines
                // from AppendExitAfterPeriodAnomalies.
                IEnumerable<TrailerRecord> lignes = from r in (IEnumerable<Ordering.FullRecord>)rpssRecords where SequenceEndsAfterPeriod(r) select CreateSequenceEndAfterPeriodAnomaly(r);
                ((List<TrailerRecord>)output).AddRange(lignes);
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendIppAnomalies()
        {
            try
            {
                // Each matching pair gives one line, so duplicate keys in stayReferences yield several
                // lines for the same record.
                IEnumerable<TrailerRecord> lignes = (from e in (IEnumerable<Ordering.FullRecord>)rpssRecords join i in (IEnumerable<Keys.LineRecord>)stayReferences on GetIppCheckStayKey(e) equals GetIppCheckReferenceKey(i) select PairForIppCheck(e, i)).Where(IppDiffers).Select(CreateIppAnomaly);
                ((List<TrailerRecord>)output).AddRange(lignes);
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendBirthDateAnomalies()
        {
            try
            {
                // As in the IPP check, a record whose key finds no reference produces nothing, and
                // a line is kept only where BirthDateDiffers holds.
                IEnumerable<TrailerRecord> lignes = (from e in (IEnumerable<Ordering.FullRecord>)rpssRecords join i in (IEnumerable<Keys.LineRecord>)stayReferences on GetBirthDateCheckStayKey(e) equals GetBirthDateCheckReferenceKey(i) select PairForBirthDateCheck(e, i)).Where(BirthDateDiffers).Select(CreateBirthDateAnomaly);
                ((List<TrailerRecord>)output).AddRange(lignes);
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendSexAnomalies()
        {
            try
            {
                // Uses the same join-and-filter shape for sex; when called from RunChecks, these
                // lines are appended after the birth-date lines.
                IEnumerable<TrailerRecord> lignes = (from e in (IEnumerable<Ordering.FullRecord>)rpssRecords join i in (IEnumerable<Keys.LineRecord>)stayReferences on GetSexCheckStayKey(e) equals GetSexCheckReferenceKey(i) select PairForSexCheck(e, i)).Where(SexDiffers).Select(CreateSexAnomaly);
                ((List<TrailerRecord>)output).AddRange(lignes);
            }
            catch
            {
                throw;
            }
        }
    }
}
