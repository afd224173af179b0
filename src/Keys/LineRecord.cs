namespace Keys
{
    using System;

    /// <summary>
    /// A plain field holder. It has no parse method, so nothing here checks its values.
    /// </summary>
    internal class LineRecord
    {
        public object Header;
        public int Index;
        public int Length;
        public object Reference;
        public object Status;
        public DateTime BeginDate;
        public DateTime EndDate;
        public object Tag;
        public DateTime OpeningDate;
        public object Destination;
        public object Note;

        public LineRecord() { }
    }
}
