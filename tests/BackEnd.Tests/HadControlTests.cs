/*
 * Exercises HadControl through IHadController on prepared ExDg tracer and RAPSS files. It also
 * drives single check stages by name on hand-built records. Run puts a list of stays, one latest
 * line and one sequence detail into the private caches, calls the named stage and returns the
 * output list, so each check runs without the file load. Each theory case first shows that
 * consistent inputs report nothing, then breaks one rule and expects exactly one anomaly for stay
 * 1, key 10001.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Details;
using Keys;
using Ordering;
using QUATEVIA.API.Joins;
using QUATEVIA.API.PP.COMMUN;
using TrailerRecordLayout;
using Xunit;
using static BackEnd.Tests.TestFiles;

namespace BackEnd.Tests
{
    public class HadControlTests
    {
        [Fact]
        public void Process_checks_consistent_files_and_writes_an_empty_result()
        {
            IHadController control = Prepare(new HadControl(), ExDgTracer, ExDgRapss);

            control.Process();
            // The control runs again on the files it is given.
            control.Process();

            // The result stays empty after two runs, which shows the second run reports nothing
            // left over from the first.
            Assert.Equal(string.Empty, File.ReadAllText(control.ResultFile));
        }

        [Fact]
        public void A_leg_file_that_fails_to_read_fails_again_on_the_next_read()
        {
            IHadController control = Prepare(new HadControl(), ExDgTracer, ExDgRapss);
            // A single line of 35 zeros replaces the leg file. The stage is called by name, so its
            // failure arrives wrapped in TargetInvocationException.
            File.WriteAllText(control.LegFile, "00000000000000000000000000000000000\n");

            Assert.Throws<System.Reflection.TargetInvocationException>(() => Call(control, "LoadData"));
            // The second call fails the same way, so a failed read leaves nothing behind that
            // would let the next load pass.
            Assert.Throws<System.Reflection.TargetInvocationException>(() => Call(control, "LoadData"));
        }

        [Fact]
        public void Process_refuses_a_missing_leg_file()
        {
            IHadController control = Prepare(new HadControl(), ExDgTracer, ExDgRapss);
            File.Delete(control.LegFile);

            // Process checks that the leg file exists before anything else, and it puts the
            // missing path in FileName.
            FileNotFoundException refused = Assert.Throws<FileNotFoundException>(control.Process);

            Assert.Equal(control.LegFile, refused.FileName);
        }

        [Fact]
        public void The_loaded_stays_join_their_tracer_rapss_and_ano_lines()
        {
            HadControl control = (HadControl)Prepare(new HadControl(), ExDgTracer, ExDgRapss);

            Call(control, "LoadData");

            // Count values 1 and 2 show that both stays of the prepared files were loaded, in that
            // order.
            FullRecord[] stays = (FullRecord[])Get(control, "rpssRecords");
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(stays, s => s.Count));
            FullRecord stay = stays[1];
            Assert.Equal("HAD00000000000000002", stay.Header);
            Assert.Equal(new DateTime(2026, 3, 20), stay.ReviewDate);
            Assert.Equal("07", stay.Suffix);
            Assert.Equal(new DateTime(2026, 3, 2), stay.OpeningDate);
            Assert.Equal(new DateTime(2026, 3, 2), stay.ProcessedDate);
            Assert.Equal(new DateTime(2026, 3, 18), stay.ValidTo);
            Assert.Equal("05", stay.Amount);
            Assert.Equal("PAT00000000000002", stay.Comment);
            // Index 1 of sequenceReferences and of stayReferences carries the second stay's
            // sequence start (2 March) and exit date (20 March).
            Assert.Equal(new DateTime(2026, 3, 2), ((CompactRecord[])Get(control, "sequenceReferences"))[1].DAT_DEB_SEQ);
            Assert.Equal(new DateTime(2026, 3, 20), ((LineRecord[])Get(control, "stayReferences"))[1].DAT_SOR);
        }

        // A stay whose record, latest line and sequence detail agree; Checksum 10001 is its first
        // sequence and sub-sequence.
        private static FullRecord Stay() => new FullRecord
        {
            Header = "HAD1", Count = 1, Reference = "0001", Code = "0001", Checksum = 10001, Tag = "1", Status = "8 ",
            EndDate = new DateTime(2026, 3, 2), ReviewDate = new DateTime(2026, 3, 20), Suffix = "07",
            OpeningDate = new DateTime(2026, 3, 2), ClosingDate = new DateTime(2026, 3, 19),
            ProcessedDate = new DateTime(2026, 3, 2), ValidTo = new DateTime(2026, 3, 18), Category = "4"
        };

        /// <summary>
        /// This latest line agrees with Stay(): stay 1, key 10001, sex "1", entry mode "8 " and
        /// entry date 2 March, exit date 20 March, exit mode "07", and DER_SOUS_SEQ "4" matching
        /// Category.
        /// </summary>
        private static LineRecord Latest() => new LineRecord
        {
            NO_SEJ = 1, NO_SEQ_SOUSEQ = 10001, SEXE = "1", MODENT_PROV = "8 ", DAT_ENT = new DateTime(2026, 3, 2),
            DAT_SOR = new DateTime(2026, 3, 20), MODSOR_DEST = "07", DER_SOUS_SEQ = "4"
        };

        /// <summary>
        /// This sequence detail agrees with Stay(): sequence 0001, key 10001, running from 2 to 19
        /// March like OpeningDate and ClosingDate.
        /// </summary>
        private static CompactRecord Detail() => new CompactRecord
        {
            NO_SEJ = 1, NO_SEQ = "0001", NO_SEQ_SOUSEQ = 10001, DAT_DEB_SEQ = new DateTime(2026, 3, 2), DAT_FIN_SEQ = new DateTime(2026, 3, 19)
        };

        /// <summary>
        /// Period 3 of 2026 ends on 31 March, so in the after-period cases an exit on 20 March
        /// passes and one on 1 April is reported. Setting the fields directly skips LoadData, and
        /// each run appends to a new list.
        /// </summary>
        private static List<TrailerRecord> Run(string stage, FullRecord[] stays, LineRecord latest, CompactRecord detail)
        {
            HadControl control = new HadControl { Period = 3, Year = 2026 };
            Set(control, "rpssRecords", stays);
            Set(control, "stayReferences", new[] { latest });
            Set(control, "sequenceReferences", new[] { detail });
            Set(control, "output", new List<TrailerRecord>());
            Call(control, stage);
            return (List<TrailerRecord>)Get(control, "output");
        }

        /// <summary>
        /// Each case pairs a stage with one change that breaks only that stage's rule. For example,
        /// an exit date of 21 March no longer matches the stay's 20 March, and a sequence start of
        /// 3 March no longer matches the stay's 2 March.
        /// </summary>
        public static IEnumerable<object[]> Breaks => new[]
        {
            new object[] { "AppendExitDateAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => l.DAT_SOR = new DateTime(2026, 3, 21)) },
            new object[] { "AppendExitModeAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => l.MODSOR_DEST = "06") },
            new object[] { "AppendEarlierSubSequenceEndAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => s.ValidTo = l.DAT_SOR) },
            new object[] { "AppendFirstSequenceStartAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => s.EndDate = new DateTime(2026, 3, 1)) },
            new object[] { "AppendSequenceStartAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => d.DAT_DEB_SEQ = new DateTime(2026, 3, 3)) },
            new object[] { "AppendSequenceEndAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => d.DAT_FIN_SEQ = new DateTime(2026, 3, 18)) },
            new object[] { "AppendFirstSubSequenceStartAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => s.ProcessedDate = new DateTime(2026, 3, 3)) },
            new object[] { "AppendExitAfterPeriodAnomalies", (Action<FullRecord, LineRecord, CompactRecord>)((s, l, d) => s.ReviewDate = new DateTime(2026, 4, 1)) },
        };

        [Theory]
        [MemberData(nameof(Breaks))]
        public void A_check_reports_the_stay_only_when_its_rule_breaks(string stage, object breakRule)
        {
            // If this line fails, the stage is rejecting consistent data rather than missing a
            // break.
            Assert.Empty(Run(stage, new[] { Stay() }, Latest(), Detail()));

            FullRecord stay = Stay();
            LineRecord latest = Latest();
            CompactRecord detail = Detail();
            ((Action<FullRecord, LineRecord, CompactRecord>)breakRule)(stay, latest, detail);
            TrailerRecord reported = Assert.Single(Run(stage, new[] { stay }, latest, detail));

            // The anomaly names the stay (1) and the combined key 10001, which is sequence 0001
            // and sub-sequence 0001.
            Assert.Equal(1, reported.StayNumber);
            Assert.Equal(10001, reported.SeqSousSeqNumber);
        }

        [Fact]
        public void Default_values_are_not_reported_as_differences()
        {
            FullRecord stay = Stay();
            // An end date at DATE_FIN_DEFAUT and a blank exit mode stand for unread values. The
            // date, mode, end and after-period checks must skip them, even though 31 December 2999
            // differs from 20 March and falls after 31 March.
            stay.ReviewDate = Utils.DATE_FIN_DEFAUT;
            stay.Suffix = Utils.MODSOR_DEST_DEFAUT;
            stay.ClosingDate = Utils.DATE_FIN_DEFAUT;
            foreach (string stage in new[] { "AppendExitDateAnomalies", "AppendExitModeAnomalies", "AppendSequenceEndAnomalies", "AppendExitAfterPeriodAnomalies", "AppendSequenceEndAfterPeriodAnomalies" })
                Assert.Empty(Run(stage, new[] { stay }, Latest(), Detail()));

            // A sub-sequence left open is not taken to end on an exit date left open.
            stay.ValidTo = Utils.DATE_FIN_DEFAUT;
            LineRecord latest = Latest();
            latest.DAT_SOR = Utils.DATE_FIN_DEFAUT;
            Assert.Empty(Run("AppendEarlierSubSequenceEndAnomalies", new[] { stay }, latest, Detail()));
        }

        [Fact]
        public void Checks_across_the_records_of_a_stay()
        {
            // The same identity twice is reported once.
            Assert.Single(Run("AppendDuplicateAnomalies", new[] { Stay(), Stay() }, Latest(), Detail()));

            // A second sub-sequence must start the day after the first one ends.
            FullRecord second = Stay();
            // Key 10002 is sub-sequence 0002 of sequence 0001. The first sub-sequence ends on 18
            // March (ValidTo), so a start on 19 March passes, while 20 March leaves a gap that is
            // reported against 10002 and not against 10001.
            second.Checksum = 10002;
            second.ProcessedDate = new DateTime(2026, 3, 19);
            Assert.Empty(Run("AppendSequenceOrderAnomalies", new[] { Stay(), second }, Latest(), Detail()));
            second.ProcessedDate = new DateTime(2026, 3, 20);
            Assert.Equal(10002, Assert.Single(Run("AppendSequenceOrderAnomalies", new[] { Stay(), second }, Latest(), Detail())).SeqSousSeqNumber);
        }
    }
}
