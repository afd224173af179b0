/*
 * Runs the same kind of checks against HadController, using DataRecord stays, a SequenceRecord per
 * stay and a HeaderRecord per sequence. The end-to-end tests prepare OQN tracer and RAPSS files
 * and call Process. The others set private fields by name, run one stage and read outputRecords, a
 * list of SejourRecord. Each reported line names SeqEntryNumber, SeqFactNumber and the
 * four-character SeqNumber and SousSeqNumber, and ExportResults folds a stay's lines into one
 * fixed-width result line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Accounts;
using Billing;
using Finance;
using Inner;
using QUATEVIA.API.Joins;
using QUATEVIA.API.PP.COMMUN;
using Xunit;
using static BackEnd.Tests.TestFiles;

namespace BackEnd.Tests
{
    public class HadControllerTests
    {
        [Fact]
        public void Process_checks_consistent_files_and_writes_an_empty_result()
        {
            IHadController control = Prepare(new HadController(), OqnTracer, OqnRapss);

            control.Process();
            // The control runs again on the files it is given.
            control.Process();

            // Two runs on consistent files still leave an empty result file.
            Assert.Equal(string.Empty, File.ReadAllText(control.ResultFile));
        }

        [Fact]
        public void A_leg_file_that_fails_to_read_fails_again_on_the_next_read()
        {
            IHadController control = Prepare(new HadController(), OqnTracer, OqnRapss);
            // Here RunPipeline is the stage that reads the leg file. Both calls fail wrapped in
            // TargetInvocationException, so a failed read does not let the next run pass.
            File.WriteAllText(control.LegFile, "00000000000000000000000000000000000\n");

            Assert.Throws<System.Reflection.TargetInvocationException>(() => Call(control, "RunPipeline"));
            Assert.Throws<System.Reflection.TargetInvocationException>(() => Call(control, "RunPipeline"));
        }

        [Fact]
        public void Process_refuses_a_missing_rapss_file()
        {
            IHadController control = Prepare(new HadController(), OqnTracer, OqnRapss);
            // With the RAPSS file removed, Process refuses to run and names that path in FileName.
            File.Delete(control.RapssFile);

            FileNotFoundException refused = Assert.Throws<FileNotFoundException>(control.Process);

            Assert.Equal(control.RapssFile, refused.FileName);
        }

        // Text is copied so that equal values are never the same instance, as when read from files.
        private static string Text(string value) => new string(value.ToCharArray());

        // A stay, its sequence and its sub-sequence header that agree; Units 10001 is the first
        // sequence and sub-sequence.
        private static DataRecord Stay() => new DataRecord
        {
            Identifier = "E00000001", Category = "F00000001", Quantity = 1, Priority = 1, Description = "0001", Location = "0001", Units = 10001,
            Customer = "IPP", Supplier = "1", OrderDate = new DateTime(1950, 1, 1), ShipDate = new DateTime(2026, 3, 2), Tracking = "8 ",
            ReceivedDate = new DateTime(2026, 3, 20), Channel = "07", StartDate = new DateTime(2026, 3, 2), EndDate = new DateTime(2026, 3, 19),
            DueDate = new DateTime(2026, 3, 2), PaidDate = new DateTime(2026, 3, 18), Contact = "4", Remarks = "05", Currency = "  ",
            Tax = "020", Discount = "000010", Subtotal = "Z001"
        };

        /// <summary>
        /// This SequenceRecord agrees with Stay(): StatusCode 10001 is the combined key. Comment,
        /// Note, StartDate, EndDate, Reference, ExitDate, Destination and Origin equal the stay's
        /// Customer, Supplier, OrderDate, ShipDate, Tracking, ReceivedDate, Channel and Contact.
        /// </summary>
        private static SequenceRecord Sequence() => new SequenceRecord
        {
            LineCount = 1, TotalCount = 1, StatusCode = 10001, Comment = Text("IPP"), Note = Text("1"), StartDate = new DateTime(1950, 1, 1),
            EndDate = new DateTime(2026, 3, 2), Reference = Text("8 "), ExitDate = new DateTime(2026, 3, 20), Destination = Text("07"), Origin = Text("4")
        };

        /// <summary>
        /// NO_SEQ is an object field holding a separate string instance, so a check that compared
        /// it with == on object would see a mismatch. MPP, MPA, IK, AVQ and the sequence dates
        /// equal the stay's Remarks, Currency, Tax, Discount, StartDate and EndDate.
        /// </summary>
        private static HeaderRecord Header() => new HeaderRecord
        {
            NO_SEQ_ENT = 1, NO_SEQ_FACT = 1, NO_SEQ = Text("0001"), NO_SEQ_SOUSEQ = 10001, DAT_DEB_SEQ = new DateTime(2026, 3, 2),
            DAT_FIN_SEQ = new DateTime(2026, 3, 19), MPP = Text("05"), MPA = Text("  "), IK = Text("020"), AVQ = Text("000010")
        };

        private static List<SejourRecord> Run(string stage, DataRecord[] stays, SequenceRecord sequence, HeaderRecord header)
        {
            // Period 3 of 2026 ends on 31 March, so in the after-period case the stay's exit on 1
            // April is reported. Setting the fields by name skips the file load, and each run
            // appends to a new list.
            HadController control = new HadController { Period = 3, Year = 2026 };
            Set(control, "rpssRecords", stays);
            Set(control, "stayReferences", new[] { sequence });
            Set(control, "sequenceReferences", new[] { header });
            Set(control, "outputRecords", new List<SejourRecord>());
            Call(control, stage);
            return (List<SejourRecord>)Get(control, "outputRecords");
        }

        /// <summary>
        /// IK "021" and AVQ "000011" break the header against the stay's Tax "020" and Discount
        /// "000010". Moving StartDate to 3 March breaks both the first-sequence-start rule and the
        /// sequence-start rule, each checked in its own stage.
        /// </summary>
        public static IEnumerable<object[]> Breaks => new[]
        {
            new object[] { "AppendSexAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.Supplier = "2") },
            new object[] { "AppendEntryDateAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.ShipDate = new DateTime(2026, 3, 3)) },
            new object[] { "AppendEntryModeAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.Tracking = "9 ") },
            new object[] { "AppendExitDateAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.ReceivedDate = new DateTime(2026, 3, 21)) },
            new object[] { "AppendExitModeAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.Channel = "06") },
            new object[] { "AppendFirstSequenceStartAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.StartDate = new DateTime(2026, 3, 3)) },
            new object[] { "AppendEarlierSubSequenceEndAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.PaidDate = q.ExitDate) },
            new object[] { "AppendFirstSubSequenceStartAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.DueDate = new DateTime(2026, 3, 3)) },
            new object[] { "AppendSequenceStartAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.StartDate = new DateTime(2026, 3, 3)) },
            new object[] { "AppendIkAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => h.IK = "021") },
            new object[] { "AppendAvqAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => h.AVQ = "000011") },
            new object[] { "AppendExitAfterPeriodAnomalies", (Action<DataRecord, SequenceRecord, HeaderRecord>)((s, q, h) => s.ReceivedDate = new DateTime(2026, 4, 1)) },
        };

        [Theory]
        [MemberData(nameof(Breaks))]
        public void A_check_reports_the_stay_only_when_its_rule_breaks(string stage, object breakRule)
        {
            // If this line fails, the stage is rejecting consistent data rather than missing the
            // break.
            Assert.Empty(Run(stage, new[] { Stay() }, Sequence(), Header()));

            DataRecord stay = Stay();
            SequenceRecord sequence = Sequence();
            HeaderRecord header = Header();
            ((Action<DataRecord, SequenceRecord, HeaderRecord>)breakRule)(stay, sequence, header);
            SejourRecord reported = Assert.Single(Run(stage, new[] { stay }, sequence, header));

            // The reported line keeps the sequence and sub-sequence as the texts "0001", not as
            // the combined 10001.
            Assert.Equal(1, reported.SeqEntryNumber);
            Assert.Equal(1, reported.SeqFactNumber);
            Assert.Equal("0001", reported.SeqNumber);
            Assert.Equal("0001", reported.SousSeqNumber);
        }

        [Fact]
        public void Default_values_are_not_reported_as_differences()
        {
            DataRecord stay = Stay();
            // An exit date at DATE_FIN_DEFAUT and a blank exit mode are neither mismatches against
            // the sequence's 20 March and "07" nor exits after 31 March.
            stay.ReceivedDate = Utils.DATE_FIN_DEFAUT;
            stay.Channel = Utils.MODSOR_DEST_DEFAUT;
            foreach (string stage in new[] { "AppendExitDateAnomalies", "AppendExitModeAnomalies", "AppendExitAfterPeriodAnomalies" })
                Assert.Empty(Run(stage, new[] { stay }, Sequence(), Header()));
        }

        [Fact]
        public void The_same_sequence_twice_is_reported_once()
        {
            // Two identical stays give one duplicate anomaly, not one per copy.
            Assert.Single(Run("AppendDuplicateAnomalies", new[] { Stay(), Stay() }, Sequence(), Header()));
        }

        [Fact]
        public void The_result_line_names_the_facility_the_period_the_stay_and_its_error_count()
        {
            HadController control = (HadController)Prepare(new HadController(), OqnTracer, OqnRapss);
            Set(control, "rpssRecords", new[] { Stay() });
            // Two anomalies of the same stay, S602 and S606, are set directly, so the export is
            // exercised without running any check.
            Set(control, "outputRecords", new List<SejourRecord>
            {
                new SejourRecord { SeqEntryNumber = 1, SeqFactNumber = 1, SeqNumber = "0001", SousSeqNumber = "0001", EventCode = "S602" },
                new SejourRecord { SeqEntryNumber = 1, SeqFactNumber = 1, SeqNumber = "0001", SousSeqNumber = "0001", EventCode = "S606" },
            });

            Call(control, "ExportResults");

            string line = Assert.Single(File.ReadAllLines(control.ResultFile));
            // The expected line starts with the leading 123456789, then period 3 as "03", year
            // 2026, SeqEntryNumber and SeqFactNumber 1 padded to "00001", sequence and
            // sub-sequence "0001", the error count 2, and a dash.
            Assert.StartsWith("123456789" + "03" + "2026" + "00001" + "00001" + "0001" + "0001" + "2" + "-", line);
        }
    }
}
