/*
 * Plain data holder of eleven public fields with no parsing; NO_SEJ and NO_SEQ_SOUSEQ are ints,
 * three fields are DateTime, the rest object.
 */
namespace Keys
{
    using System;

    internal class LineRecord
    {
        public object NO_SEJ_HAD;
        public int NO_SEJ;
        public int NO_SEQ_SOUSEQ;
        public object IPP;
        public object SEXE;
        public DateTime DAT_NAISS;
        public DateTime DAT_ENT;
        public object MODENT_PROV;
        public DateTime DAT_SOR;
        public object MODSOR_DEST;
        public object DER_SOUS_SEQ;

        public LineRecord() { }
    }
}
