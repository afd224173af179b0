/*
 * Plain data holder with twenty-five public fields and an empty constructor; nothing in it sets or
 * reads them. Count, Checksum and Version are ints and seven fields are DateTime; the other
 * fifteen are typed object, so readers must cast them to use their values.
 */
namespace Ordering
{
    using System;

    internal class FullRecord
    {
        public object Header;
        public int Count;
        public object Reference;
        public object Code;
        public int Checksum;
        public object Label;
        public object Tag;
        public DateTime BeginDate;
        public DateTime EndDate;
        public object Status;
        public DateTime ReviewDate;
        public object Suffix;
        public DateTime OpeningDate;
        public DateTime ClosingDate;
        public DateTime ProcessedDate;
        public DateTime ValidTo;
        public object Category;
        public object Amount;
        public object Quantity;
        public object Description;
        public object Flag;
        public object Remark;
        public object Comment;
        public int Version;
        public object Extra;

        public FullRecord() { }
    }
}
