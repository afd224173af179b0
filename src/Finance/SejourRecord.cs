/*
 * Plain data record holding two int sequence numbers and three object-typed values.
 */
namespace Finance
{
    internal class SejourRecord
    {
        public int SeqEntryNumber;
        public int SeqFactNumber;
        public object SeqNumber;
        public object SousSeqNumber;
        public object EventCode;
    }
}
