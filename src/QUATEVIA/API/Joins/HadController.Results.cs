/*
 * Builds two result files from in-memory record lists and rewrites one input file line by line.
 * ExportResults joins outputRecords to rpssRecords, groups and sorts the matches, and writes one
 * line per group to ResultFile and to a companion file whose name is formatted from ResultFile.
 * ProcessRapssFile joins outputRecords to traRecords to find the line numbers flagged as blocking.
 * It then copies RapssFile to a derived file, reformatting only those lines. The static helpers
 * are the key selectors, projections and filters these LINQ queries and related joins use.
 */
using QUATEVIA.API.PP.COMMUN;
using Accounts;
using Finance;
using Orders;
using Reporting;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        #region Création des fichiers RAPSA/RAPSS

        /// <summary>
        /// Création du fichier résultat
        /// </summary>
        private void ExportResults()
        {
            // Both writers are declared outside the try so the finally can dispose whichever was
            // opened, even if the second constructor throws.
            StreamWriter sw = null;
            StreamWriter swRelicat = null;
            try
            {
                // Passing false overwrites any existing file rather than appending.
                sw = new StreamWriter(ResultFile, false, Encoding.GetEncoding("ISO-8859-1"));
                swRelicat = new StreamWriter(String.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0ALgBsAG8AZwAuAHQAeAB0AA=="), ResultFile), false, Encoding.GetEncoding("ISO-8859-1"));

                // Pairs records whose entry number equals a line number and keeps pairs with the
                // same fact number. It groups them by sequence key and sorts by entry, fact,
                // sequence and sub-sequence numbers.
                var lstRaspa = outputRecords
                    .Join(rpssRecords, GetEntryNumber, GetLineNumber, MakeRecordPair)
                    .Where(SameFactNumber)
                    .GroupBy(BuildSeqKey, GetRecord)
                    .Select(AsGroup)
                    .Distinct()
                    .OrderBy(GetKeyEntrySeqNumber)
                    .ThenBy(GetKeyFactSeqNumber)
                    .ThenBy(GetKeySeqNumber)
                    .ThenBy(GetKeySousSeqNumber);

                foreach (var s in lstRaspa)
                {
                    // Period is padded to two digits (3 becomes "03"), and the entry and fact
                    // sequence numbers to five (42 becomes "00042"). The line ends with the count
                    // of distinct event codes and a dash.
                    sw.Write(String.Format("{0}{1}{2}{3}{4}{5}{6}{7}-", Finess, Period.ToString().PadLeft(2, '0'), Year, s.Key.NO_SEQ_ENT.ToString().PadLeft(5, '0'), s.Key.NO_SEQ_FACT.ToString().PadLeft(5, '0'), s.Key.NO_SEQ, s.Key.NO_SOUS_SEQ, s.Select(GetEventCode).Distinct().Count()));
                    // The companion line writes NO_ENTREE and NO_FACT unpadded in place of the
                    // padded sequence numbers.
                    swRelicat.Write(String.Format("{0}{1}{2}{3}{4}{5}{6}{7}-", Finess, Period.ToString().PadLeft(2, '0'), Year, s.Key.NO_ENTREE, s.Key.NO_FACT, s.Key.NO_SEQ, s.Key.NO_SOUS_SEQ, s.Select(ReadEventCode).Distinct().Count()));

                    // Each distinct error status of the group is appended to both lines in
                    // ascending error-code order.
                    foreach (var errSeq in s.Select(WrapEventStatus).Distinct().OrderBy(UnwrapErrorCode))
                    {
                        sw.Write(TextDecoder.DecodeBase64Unicode("OwB7ADAAfQA="), errSeq.CODE_ERR);
                        swRelicat.Write(TextDecoder.DecodeBase64Unicode("OwB7ADAAfQA="), errSeq.CODE_ERR);
                    }

                    // Lines end only after all error codes are written.
                    sw.WriteLine();
                    swRelicat.WriteLine();
                }
            }
            catch { throw; }
            finally
            {
                // Disposing flushes buffered output to disk.
                if (sw != null) sw.Dispose();
                if (swRelicat != null) swRelicat.Dispose();
            }
        }

        /// <summary>
        /// Création du fichier RAPSS
        /// </summary>
        private void ProcessRapssFile()
        {
            StreamReader fichierEntree = null;
            StreamWriter fichierSortie = null;
            try
            {
                int nbBlocsLongs = 0;
                int nbBlocsC = 0;
                int nbBlocsA = 0;
                int nbBlocsB = 0;
                int nbPaquets = 0;
                fichierEntree = new StreamReader(RapssFile, Encoding.GetEncoding("ISO-8859-1"));
                fichierSortie = new StreamWriter(String.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0ALgBkAGUAZgAuAHQAeAB0AA=="), RapssFile), false, Encoding.GetEncoding("ISO-8859-1"));

                // Lazily pairs output records with records whose page level equals their sequence
                // entry index, then builds one line error per matching pair.
                var lstEnrErrSeq = outputRecords
                    .Join(traRecords, GetSeqEntryIndex, GetPageLevel, MakeActRecordPair)
                    .Where(IsMatchingSequence)
                    .Select(BuildLineError);

                // Materialised once as a list, so the per-line IndexOf below does not re-run the
                // join.
                var listAVIS = lstEnrErrSeq
                    .Where(IsBlockingError)
                    .Select(WrapLineNumber)
                    .Select(UnwrapLineNumber)
                    .ToList();

                string line = string.Empty;
                int n = 0;
                while ((line = fichierEntree.ReadLine()) != null)
                {
                    // Incremented before the lookup, so line numbers are 1-based.
                    n++;
                    if (listAVIS.IndexOf(n) > -1)
                    {
                        // Block counts are read from fixed character positions. Substring throws
                        // if a flagged line is shorter than these offsets.
                        nbBlocsC = Utils.SafeConvert<int>(line.Substring(113, 2), 0);
                        nbBlocsLongs = Utils.SafeConvert<int>(line.Substring(141, 3), 0);
                        nbBlocsA = Utils.SafeConvert<int>(line.Substring(111, 1), 0);
                        nbBlocsB = Utils.SafeConvert<int>(line.Substring(112, 1), 0);
                        // The packet count follows the variable-length blocks. For example, A=1,
                        // B=0, C=2 and one long block give 144+6+0+12+17+12 = 191, so one
                        // character is read at index 191.
                        nbPaquets = Utils.SafeConvert<int>(line.Substring(144 + nbBlocsA * 6 + nbBlocsB * 6 + nbBlocsC * 6 + nbBlocsLongs * 17 + 12, 1), 0);

                        // Keeps the prefix through the packets plus two characters. Continuing the
                        // example with 3 packets gives 191+1+15+2 = 209 characters, which are
                        // passed to the format template.
                        fichierSortie.WriteLine(String.Format(TextDecoder.DecodeBase64Unicode("ewAwAH0AOQA5ADkAOQA5ADkAOQAxADkAOQAwADAAMAA="), line.Substring(0, 144 + nbBlocsA * 6 + nbBlocsB * 6 + nbBlocsC * 6 + nbBlocsLongs * 17 + 12 + 1 + nbPaquets * 5 + 2)));
                    }
                    else
                        fichierSortie.WriteLine(line);
                }
            }
            catch { throw; }
            finally
            {
                if (fichierEntree != null)
                    fichierEntree.Close();
                if (fichierSortie != null)
                    fichierSortie.Close();
            }
        }

        #endregion

        /// <summary>
        /// Key selector that groups page records by Level.
        /// </summary>
        private static int GetTraEntryNumber(PageRecord record)
        {
            return record.Level;
        }

        /// <summary>
        /// Reduces each group to its key and the largest sequence key found in it.
        /// </summary>
        private static CountedGroup2<int, int> MaxSequenceByKey(IGrouping<int, PageRecord> group)
        {
            return new CountedGroup2<int, int>(group.Key, group.Max<PageRecord, int>(GetTraSequenceKey));
        }

        private static int GetTraEntryNumberForMaximum(PageRecord record)
        {
            return record.Level;
        }

        private static int GetEntryNumber(CountedGroup2<int, int> group)
        {
            return group.NO_SEQ_ENT;
        }

        private static JoinedPair<PageRecord, CountedGroup2<int, int>> PairWithRange(PageRecord record, CountedGroup2<int, int> range)
        {
            return new JoinedPair<PageRecord, CountedGroup2<int, int>>(record, range);
        }

        /// <summary>
        /// Keeps only the page record whose Checksum equals its group's maximum, i.e. the highest
        /// sub-sequence per entry.
        /// </summary>
        private static bool IsSousSeqMax(JoinedPair<PageRecord, CountedGroup2<int, int>> pair)
        {
            return pair.a.Checksum == pair.b.NO_SEQ_SOUSEQ_MAX;
        }

        /// <summary>
        /// Copies the record's fields in constructor order, casting the text fields to string.
        /// </summary>
        private static ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string> ToExportRow(JoinedPair<PageRecord, CountedGroup2<int, int>> pair)
        {
            return new ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>(
                (string)pair.a.RecordId,
                (string)pair.a.Code,
                pair.a.Level,
                pair.a.Amount,
                pair.a.Checksum,
                (string)pair.a.Label,
                pair.a.CreatedOn,
                pair.a.ValidFrom,
                (string)pair.a.Suffix,
                pair.a.ValidTo,
                (string)pair.a.Destination,
                (string)pair.a.Flag);
        }

        private static int GetExportEntry(ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string> row)
        {
            return row.NO_SEQ_ENT;
        }

        /// <summary>
        /// Join key for matching export rows with report records by entry sequence number.
        /// </summary>
        private static int GetRapssEntryNumber(ReportRecord record)
        {
            return record.NO_SEQ_ENT;
        }

        private static JoinedPair<ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ReportRecord> PairExportWithSummary(ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string> row, ReportRecord summary)
        {
            return new JoinedPair<ExportRow<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ReportRecord>(row, summary);
        }
    }
}
