/*
 * Plain data holder with ten public fields and an empty constructor; nothing in it parses, sets or
 * reads them.
 */
namespace Details
{
    using System;

    internal class CompactRecord
    {
        public int NO_SEJ;
        public object NO_SEQ;
        public int NO_SEQ_SOUSEQ;
        public DateTime DAT_DEB_SEQ;
        public DateTime DAT_FIN_SEQ;
        public object MPP;
        public object MPA;
        public object IK;
        public object AVQ;
        public object DP;
        public CompactRecord() { }
    }
}
