namespace Details
{
    using System;

    /// <summary>
    /// A plain record holding only fields, with no parsing logic and no length rule.
    /// </summary>
    internal class CompactRecord
    {
        public int Level;
        public object Name;
        public int Index;
        public DateTime OpeningDate;
        public DateTime ClosingDate;
        public object Label;
        public object Tag;
        public object Origin;
        public object Destination;
        public object Note;
        public CompactRecord() { }
    }
}
