/*
 * Checks how the fixed-width record parsers read a line: which lengths they refuse, which column
 * each field comes from, what they fall back to on unreadable text, how the sequence key is
 * joined, and where a period ends. Lines come from the TestFiles builders, which pad with spaces
 * and drop each field at its column. A parser's line counter is reset before any test checks it.
 */
using System;
using Entries;
using QUATEVIA.API.Joins;
using QUATEVIA.API.PP.COMMUN;
using Reporting;
using Xunit;
using static BackEnd.Tests.TestFiles;

namespace BackEnd.Tests
{
    public class RecordParsingTests
    {
        [Fact]
        public void A_line_of_a_refused_length_gives_null_and_still_counts()
        {
            // The counter is reset first so the counts asserted below start from this test's own
            // calls.
            BatchRecord.ResetParseCount();
            // ExDgTracer gives 114 characters, and one trailing space makes 115, which ParseLine
            // turns down with null.
            Assert.Null(BatchRecord.ParseLine(ExDgTracer(1) + " "));
            // NO_LIG is 2 rather than 1, which shows the refused line was counted too.
            Assert.Equal(2, BatchRecord.ParseLine(ExDgTracer(1)).NO_LIG);

            PageRecord.ResetParseCount();
            // OqnTracer lines are 117 long, so cutting one character makes the parse refuse the
            // line.
            Assert.Null(PageRecord.Parse(OqnTracer(1).Substring(0, 116)));
            Assert.Equal(2, PageRecord.Parse(OqnTracer(1)).ParseSequence);

            // Cut one short of 135 and 150, the two RAPSS layouts yield null as well.
            Assert.Null(Records.ExtendedRecord.ParseExtended(ExDgRapss(1).Substring(0, 134)));
            Assert.Null(Orders.ReportRecord.Parse(OqnRapss(1).Substring(0, 141)));
        }

        [Fact]
        public void Tracer_fields_are_taken_from_their_columns()
        {
            // Every date differs, so a field read one column off shows.
            string dates = "01011950" + "02032026" + "8 " + "20032026" + "07" + "03032026" + "19032026" + "04032026" + "18032026" + "4";
            // The prefix takes 9+9+5+5+4+4 = 36 characters, so the label starts at column 36 and
            // the dates at 56, giving a 117-character line.
            PageRecord page = PageRecord.Parse("E00000001F00000001000120000300040005" + "IPP00000000000000001" + dates);
            Assert.Equal("E00000001", page.RecordId);
            Assert.Equal("F00000001", page.Code);
            Assert.Equal(12, page.Level);
            Assert.Equal(3, page.Amount);
            Assert.Equal("0004", page.Category);
            Assert.Equal("0005", page.Status);
            Assert.Equal("IPP00000000000000001", page.Label);
            Assert.Equal(new DateTime(1950, 1, 1), page.CreatedOn);
            Assert.Equal(new DateTime(2026, 3, 2), page.ValidFrom);
            // The trailing space survives, so this field is not trimmed.
            Assert.Equal("8 ", page.Suffix);
            Assert.Equal(new DateTime(2026, 3, 20), page.ValidTo);
            Assert.Equal("07", page.Destination);
            Assert.Equal(new DateTime(2026, 3, 3), page.OpeningDate);
            Assert.Equal(new DateTime(2026, 3, 19), page.ClosingDate);
            Assert.Equal(new DateTime(2026, 3, 4), page.BeginDate);
            Assert.Equal(new DateTime(2026, 3, 18), page.FinishDate);
            Assert.Equal("4", page.Flag);

            // The same dates are used, three columns earlier than in the page layout: 20+5+4+4
            // puts the label at 33 and the dates at 53.
            BatchRecord batch = BatchRecord.ParseLine("HAD00000000000000001" + "00012" + "0004" + "0005" + "IPP00000000000000001" + dates);
            Assert.Equal("HAD00000000000000001", batch.NO_SEJ_HAD);
            Assert.Equal(12, batch.NO_SEJ);
            Assert.Equal("0004", batch.NO_SEQ);
            Assert.Equal("0005", batch.NO_SOUS_SEQ);
            Assert.Equal(new DateTime(2026, 3, 20), batch.DAT_SOR);
            Assert.Equal("07", batch.MODSOR_DEST);
            Assert.Equal(new DateTime(2026, 3, 3), batch.DAT_DEB_SEQ);
            Assert.Equal(new DateTime(2026, 3, 19), batch.DAT_FIN_SEQ);
            Assert.Equal(new DateTime(2026, 3, 4), batch.DAT_DEB_SOUS_SEQ);
            Assert.Equal(new DateTime(2026, 3, 18), batch.DAT_FIN_SOUS_SEQ);
            Assert.Equal("4", batch.DER_SOUS_SEQ);
        }

        [Fact]
        public void Rapss_and_ano_fields_are_taken_from_their_columns()
        {
            Records.ExtendedRecord extended = Records.ExtendedRecord.ParseExtended(ExDgRapss(7));
            Assert.Equal(7, extended.NO_SEJ);
            Assert.Equal("0001", extended.NO_SEQ);
            Assert.Equal("0001", extended.NO_SOUS_SEQ);
            Assert.Equal("1", extended.SEXE);
            Assert.Equal("05", extended.MPP);
            Assert.Equal("020", extended.IK);
            Assert.Equal("000010", extended.AVQ);
            Assert.Equal("000000", extended.DP);

            // Column 21 gives NO_SEQ_ENT 7 and column 26, "00001", gives NO_SEQ_FACT 1.
            Orders.ReportRecord report = Orders.ReportRecord.Parse(OqnRapss(7));
            Assert.Equal(7, report.NO_SEQ_ENT);
            Assert.Equal(1, report.NO_SEQ_FACT);
            Assert.Equal("0001", report.NO_SEQ);
            Assert.Equal("0001", report.NO_SOUS_SEQ);
            Assert.Equal("1", report.SEXE);
            Assert.Equal("05", report.MPP);
            Assert.Equal("020", report.IK);
            Assert.Equal("000010", report.AVQ);
            // DP keeps its two trailing spaces, so it is not trimmed.
            Assert.Equal("Z001  ", report.DP);

            Customers.SummaryRecord summary = Customers.SummaryRecord.Parse(Ano(7));
            Assert.Equal(7, summary.NOSEQ_SEJ_ENT);
            Assert.Equal("PAT00000000000007", summary.NOPAT);
            Assert.Equal(0, summary.DELAI);
            Assert.Equal("0000000", summary.CODRET);
        }

        [Fact]
        public void The_rapss_key_joins_sequence_and_sub_sequence_or_is_minus_one()
        {
            // The padded "  12" and "3   " read as 12 and 3, which join as 12 × 10000 + 3 =
            // 120003.
            Assert.Equal(120003, Orders.ReportRecord.Parse(Line(150, (21, "00001"), (26, "00001"), (69, "  12"), (121, "3   "))).NO_SEQ_SOUSEQ);
            // One unreadable part, "00A1", is enough for a key of -1, even though the other part
            // reads as 1.
            Assert.Equal(-1, Orders.ReportRecord.Parse(Line(150, (21, "00001"), (26, "00001"), (69, "00A1"), (121, "0001"))).NO_SEQ_SOUSEQ);
        }

        [Fact]
        public void Unreadable_values_give_their_defaults()
        {
            // "31022026" is not a real date, so DAT_NAISS takes the start default, and the blank
            // exit date takes the end default.
            BatchRecord batch = BatchRecord.ParseLine(Line(114, (20, "00001"), (53, "31022026"), (71, NoDate)));
            Assert.Equal(Utils.DATE_DEB_DEFAUT, batch.DAT_NAISS);
            Assert.Equal(Utils.DATE_FIN_DEFAUT, batch.DAT_SOR);

            // A DELAI that is not a number reads as -999. A line one character short of 218 gives
            // null instead.
            Assert.Equal(-999, Customers.SummaryRecord.Parse(Line(218, (54, "12A45"), (59, "00001"))).DELAI);
            Assert.Null(Customers.SummaryRecord.Parse(Line(217, (54, "00000"), (59, "00001"))));
        }

        [Fact]
        public void The_period_ends_on_the_last_day_of_its_month()
        {
            // Both controls hand (Period, Year) to helpers whose parameters read (year, period).
            Assert.Equal(new DateTime(2024, 2, 29), HadControl.GetPeriodEnd(2, 2024));
            // The 2024 case needs the leap day, and December must end on the 31st, so a fixed
            // month length fails one of these checks.
            Assert.Equal(new DateTime(2026, 12, 31), HadController.GetLastDayOfPeriod(12, 2026));
        }
    }
}
