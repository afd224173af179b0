/*
 * Holds the error codes of the PAPRICA checks as string constants in three series: S600 to S655
 * for stay and sequence fields, E700 to E708 for sequence and sub-sequence numbering and dates,
 * and R800 to R805 for the remaining checks. It also holds LOF_ERR_NON_BLOQ, a list built once
 * from encoded text.
 */
using System;
using System.Collections.Generic;

namespace QUATEVIA.API.PP.HAD.PAPRICA
{
    public static class PapricaSeqErrCodes
    {
        // Les codes prefixes pb sont des codes pour FichierPaprica
        public const String PB_STA_SEJ_IPP = "S600";

        public const String PB_STA_SEJ_DAT_NAISS = "S601";

        public const String PB_STA_SEJ_SEXE = "S602";

        public const String PB_STA_SEJ_DATENT = "S603";

        public const String PB_STA_SEJ_MODENT_PROV = "S604";

        public const String PB_STA_SEJ_DATSOR = "S605";

        public const String PB_STA_SEJ_MODSOR_DEST = "S606";

        public const String PB_STA_SEQ_DAT_DEB_SEQ = "S650";

        public const String PB_STA_SEQ_DAT_FIN_SEQ = "S651";

        public const String PB_STA_SEQ_MPP = "S652";

        public const String PB_STA_SEQ_MPA = "S653";

        public const String PB_STA_SEQ_IK = "S654";

        public const String PB_STA_SEQ_AVQ = "S655";

        public const String PB_ENC_NUMERO_SEQ = "E700";

        public const String PB_ENC_DAT_DEB_SEQ = "E701";

        public const String PB_ENC_DAT_DEB_PREM_SEQ = "E702";

        public const String PB_ENC_DAT_FIN_DER_SEQ = "E703";

        public const String PB_ENC_DAT_FIN_DER_SOUS_SEQ_SEJ = "E704";

        public const String PB_ENC_NUMERO_SOUS_SEQ = "E705";

        public const String PB_ENC_DAT_DEB_SOUS_SEQ = "E706";

        public const String PB_ENC_DAT_DEB_PREM_SOUS_SEQ_SEQ = "E707";

        public const String PB_ENC_DAT_FIN_DER_SOUS_SEQ_SEQ = "E708";

        public const String PB_REC_UNI_ID_RPSS = "R800";

        public const String PB_REC_UTIL_DER_SOUS_SEQ = "R801";

        public const String PB_REC_ABS_MODSOR_DEST_DER_SOUS_SEQ = "R802";

        public const String PB_DAT_SOR_POST_DER_JOUR_PERIODE = "R803";

        public const String PB_DAT_FIN_SEQ_POST_DER_JOUR_PERIODE = "R804";

        public const String PB_REC_DER_SOUS_SEQ_DATES = "R805";

        /// <summary>
        /// The static constructor fills this list, and every reader of the class shares the one
        /// list.
        /// </summary>
        public static List<String> LOF_ERR_NON_BLOQ ;

        /// <summary>
        /// Runs once, before the first use of a static member that is not a constant. Constants are
        /// compiled into their callers, so reading one of the codes above does not run it. It
        /// builds the list from three encoded strings passed through
        /// TextDecoder.DecodeBase64Unicode, in this order.
        /// </summary>
        static PapricaSeqErrCodes()
        {
            List<String> codes = new List<String>();
            codes.Add(TextDecoder.DecodeBase64Unicode("UgA4ADAAMwA="));
            codes.Add(TextDecoder.DecodeBase64Unicode("UgA4ADAANAA="));
            codes.Add(TextDecoder.DecodeBase64Unicode("UgA4ADAANQA="));
            LOF_ERR_NON_BLOQ = codes;
        }
    }
}
