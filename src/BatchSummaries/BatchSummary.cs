/*
 * Holds a batch summary as plain public fields; the period, region and timestamp stay as raw text,
 * and unassigned fields keep their defaults.
 */
using System;

namespace BatchSummaries
{
    internal class BatchSummary
    {
        public int EntryTotal;
        public int RecordCount;
        public string SourceSystem;
        public int BlockCount;
        public DateTime ClosedDate;
        public DateTime ReportDate;
        public string Status;
        public string PeriodMonth;
        public string PeriodDay;
        public string Region;
        public string TimestampText;
    }
}
