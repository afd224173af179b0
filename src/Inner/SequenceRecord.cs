/*
 * Plain data holder whose fields are all public and unvalidated; the object fields start null, the
 * ints zero, and the three DateTime fields DateTime.MinValue until a caller assigns them.
 */
using System;

namespace Inner
{
    internal class SequenceRecord
    {
        public object Identifier;
        public object Label;
        public int LineCount;
        public int TotalCount;
        public int StatusCode;
        public object Comment;
        public object Note;
        public DateTime StartDate;
        public DateTime EndDate;
        public object Reference;
        public DateTime ExitDate;
        public object Destination;
        public object Origin;
    }
}
