using System;
using QUATEVIA.API.PP.COMMUN;

namespace QUATEVIA.API.PP.HAD 
{
    #region input data structures

    #region referentiel's objects datastructures

    // ------------------------------------------
    // structure de donnees d'un sejour ExDg
    // ------------------------------------------
    class RefInfosSejourExDg
    {
        /// <summary>
        /// Text stay identifier kept alongside the numeric NO_SEJ used for joins.
        /// </summary>
        public string NO_SEJ_HAD;

        // obligatoire : pour reference de jointure
        public int NO_SEJ;
        public int NO_SEQ_SOUSEQ;
        
        // informations principalles du sejours
        public string IPP;
        public string SEXE;
        public DateTime	DAT_NAISS;
        public DateTime DAT_ENT;
        public string MODENT_PROV;
        public DateTime	DAT_SOR;
        public string MODSOR_DEST;
        public string DER_SOUS_SEQ;
    }

    // ------------------------------------------
    // structure de donnees d'une sequence ExDg
    // ------------------------------------------
    class RefInfosSequenceExDg
    {
        public int NO_SEJ;
        public string NO_SEQ;
        public int NO_SEQ_SOUSEQ;

        // informations principalles de la sequence
        public DateTime	DAT_DEB_SEQ;
        public DateTime	DAT_FIN_SEQ;  
		public string MPP;
        public string MPA;
        public string IK;
        public string AVQ;
        public string DP;
    }
    #endregion

    #region intermediate objects datastructures

    // ----------------------------------------------------
    // structure de donnees temporaire d'un record RPSS ExDg
    // ----------------------------------------------------
    class InfosRpssExDg // issues of join between sejour and sequence
    {
        /// <summary>
        /// Result of joining a stay with its sequence and sub-sequence; NOPAT, DELAI and CODRET
        /// come from the anonymisation return.
        /// </summary>
        public string NO_SEJ_HAD;

        // oblig pour jointure
        public int NO_SEJ;
        public string NO_SEQ;
        public string NO_SOUS_SEQ;
        public int NO_SEQ_SOUSEQ;

        // info principalles du sejour
        public string IPP;
        public string SEXE;
        public DateTime	DAT_NAISS;
        public DateTime	DAT_ENT;
        public string MODENT_PROV;
        public DateTime	DAT_SOR;
        public string MODSOR_DEST;
        
        // informations de la sequence
        public DateTime	DAT_DEB_SEQ;
        public DateTime	DAT_FIN_SEQ;

        // informations de la sous-sequence
        public DateTime DAT_DEB_SOUS_SEQ;
        public DateTime	DAT_FIN_SOUS_SEQ;
        public string DER_SOUS_SEQ;

		// informations principalles de la sequence
		public string MPP;
		public string MPA;
		public string IK;
        public string AVQ;
        public string DP;

        public string NOPAT;
        public int DELAI;
        public string CODRET;
        
    }

    // ----------------------------------------------------
    // structure de donnees temporaire d'un record RAPSS ExDg
    // ----------------------------------------------------
    class InfosRapssExDg
    {
        // Ra1 (22) : no de sej
        public int NO_SEJ;

        public string NO_SEQ;

        public string NO_SOUS_SEQ;

        public int NO_SEQ_SOUSEQ;

        // Ra1 (33) : SEXE				
		public string SEXE;

		public string MPP;

		public string MPA;

		public string IK;

		public string AVQ;

        public string DP;

        static public InfosRapssExDg Parse(string o)
        {
            // Minimum length only; the last fields read end at 112+4 = 116 and 106+6 = 112, so any
            // line of 135 or more parses.
            if (o.Length >= 135)
            {
                int nouniq = -1;
                try
                {
                    // Sequence at 62 and sub-sequence at 112, each padded to 4 digits and joined;
                    // e.g. "0003" and "0001" give 30001, -1 if either is not numeric.
                    nouniq = Convert.ToInt32(string.Format("{0}{1}", o.Substring(62, 4).Trim().PadLeft(4, '0'), o.Substring(112, 4).Trim().PadLeft(4, '0')));
                }
                catch
                {
                    nouniq = -1;
                }
                return new InfosRapssExDg()
                {
                    NO_SEJ = Convert.ToInt32(o.Substring(21, 5)),
                    NO_SEQ = o.Substring(62, 4),
                    NO_SOUS_SEQ = o.Substring(112, 4),
                    NO_SEQ_SOUSEQ = nouniq,
                    SEXE = o.Substring(32, 1),
                    MPP = o.Substring(81, 2),
                    MPA = o.Substring(83, 2),
                    IK = o.Substring(95, 3),
                    AVQ = o.Substring(106, 6),
                    DP = o.Substring(98, 6)
                };
            }
            // Short lines give null; callers must skip them.
            return null;
        }
    }

    // ----------------------------------------------------
    // structure de donnees temporaire d'un record Traceur ExDg
    // ----------------------------------------------------
    class InfosTraExDg
    {
        /// <summary>
        /// Process-wide counter shared by all ExDg tracer parses; call Init before each file.
        /// </summary>
        private static int _nolig;

        // no lig
        // cette donnees est une methode que j'ai trouve pour pouvoir trier ulterieurement ces infostra sur ce numero sinon l'ordre n'est
        // plus garanti et les requetes sql qui en decoulent sont faussees : ex : le 3 emme sequence ne sort plus forcement en derniere position
        public int NO_LIG;

        // Traceur (0-20) : N° d'entrée du PMSI HAD
        public string NO_SEJ_HAD;

        // Traceur (20-25) : No sejour
		public int	NO_SEJ;

		// Traceur (25-29) : no de sequence
		public string	NO_SEQ;

		// Traceur (29-33) : no de sous sequence
		public string NO_SOUS_SEQ;

        public int	NO_SEQ_SOUSEQ;

        // Traceur (33-53) : IPP				
		public string IPP;

        // Traceur (53-61) : Date de naissance
		public DateTime	DAT_NAISS;
			
        // Traceur (61-69) : Date d'entrée
		public DateTime	DAT_ENT;
			
        // Traceur (69-71) : Mode d'entrée (code PROV)
		public string MODENT_PROV;
			
        // Traceur (71-79) : Date de sortie
		public DateTime	DAT_SOR;
			
        // Traceur (79-81) : Mode de sortie (code DEST)
		public string MODSOR_DEST;
			
        // Traceur (81-89):  Date de début de séquence
        public DateTime	DAT_DEB_SEQ;
			
        // Traceur (89-97) : Date de fin de séquence
		public DateTime	DAT_FIN_SEQ;
			
        // Traceur (97-105) : Date de Début de sous-séquence
		public DateTime	DAT_DEB_SOUS_SEQ;
			
        // Traceur (105-113) : Date de Fin de sous-séquence
		public DateTime	DAT_FIN_SOUS_SEQ;
			
        // Traceur (113-114) : Code Sous-séquence
        // 
		// Une sous séquence est déclarée comme dernière si elle constitue :
		// -La dernière sous-séquence de séjour de la séquence; (DER_SOUS_SEQ = '4')
		// -La dernière sous séquence pour une séquence qui est dernière d'un séjour et 
		// qui n'est pas la dernière sous-séquence du séjour; (DER_SOUS_SEQ = '5')
		// -La dernière sous séquence pour la séquence, mais pas la dernière sous séquence d'un séjour. (DER_SOUS_SEQ = '6')
		public string DER_SOUS_SEQ;

        #region static parser method using Traceur record format

        public static void Init()
        {
            _nolig = 0;
        }
        
        public static InfosTraExDg Parse(string o)
        {
            // incrémente le numéro de la ligne à chaque nouveau record
            _nolig++;

            // if the o is the good length compute further
            if (o.Length == 114)
            {
                int nouniq = -1;
                try
                {
                    // Key is 4-digit sequence then 4-digit sub-sequence, e.g. "0001" and "0002"
                    // give 10002; -1 if either is not numeric.
                    nouniq = Convert.ToInt32(string.Format("{0}{1}", o.Substring(25, 4).Trim().PadLeft(4, '0'), o.Substring(29, 4).Trim().PadLeft(4, '0')));
                }
                catch
                {
                    nouniq = -1;
                }

                return new InfosTraExDg()
                {
                    NO_LIG      = _nolig,
                    NO_SEJ_HAD  = o.Substring(0,20),
                    NO_SEJ      = Convert.ToInt32(o.Substring(20, 5)),
                    NO_SEQ      = o.Substring(25, 4),
                    NO_SOUS_SEQ = o.Substring(29, 4),
                    NO_SEQ_SOUSEQ = nouniq,

                    IPP         = o.Substring(33, 20),
                    DAT_NAISS   = o.Substring(53, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    DAT_ENT     = o.Substring(61, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    MODENT_PROV = o.Substring(69, 2),
                    DAT_SOR     = o.Substring(71, 8).Parse2DateTimeOrDefault(Utils.DATE_FIN_DEFAUT),
                    MODSOR_DEST = o.Substring(79, 2) != "  " ? o.Substring(79, 2) : Utils.MODSOR_DEST_DEFAUT,

                    DAT_DEB_SEQ      = o.Substring(81, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    DAT_FIN_SEQ      = o.Substring(89, 8).Parse2DateTimeOrDefault(Utils.DATE_FIN_DEFAUT),
                    DAT_DEB_SOUS_SEQ = o.Substring(97, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    DAT_FIN_SOUS_SEQ = o.Substring(105, 8).Parse2DateTimeOrDefault(Utils.DATE_FIN_DEFAUT),

                    DER_SOUS_SEQ = o.Substring(113, 1)
                };
            }

            return null;
        }
        #endregion
    }
    #endregion

    #endregion
}
