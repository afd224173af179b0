/*
 * Holds one batch header as plain public fields, with no constructor, parsing or validation of its
 * own. Any field left unassigned keeps its default: null for the strings, zero for the counts and
 * priority, and DateTime.MinValue for the dates.
 */
using System;

namespace BatchHeaders
{
    internal class BatchHeader
    {
        public string Prefix;
        public int RecordCount;
        public string SourceSystem;
        public string BatchCode;
        public int BlockCount;
        public string Currency;
        public string Status;
        public DateTime CreatedDate;
        public DateTime ExpiresDate;
        public string Region;
        public DateTime ModifiedDate;
        public string Reference;
        public DateTime StartDate;
        public DateTime EndDate;
        public DateTime ReceivedDate;
        public DateTime ProcessedDate;
        public string Description;
        public string Notes;
        public string OwnerName;
        public string Department;
        public string Category;
        public string Label;
        public string Version;
        public int Priority;
        public string Comment;
    }
}
