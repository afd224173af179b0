using System;
using QUATEVIA.API.PP.COMMUN;

namespace QUATEVIA.API.PP.HAD
{
    #region input data structures
    /// <summary>
    /// Error row keyed on the same stay and sequence numbers as the other records, so an error can
    /// be joined back to its line.
    /// </summary>
    class InfosErreurExOqn
    {
        // no d'enregistrement a la ligne
        public int	NO_SEQ_ENT;
		public int	NO_SEQ_FACT;
		public string NO_SEQ;
		public string NO_SOUS_SEQ;
		public string CODE_ERR;
    }

    #region referentiel's objects datastructures

    // ------------------------------------------
    // structure de donnees d'un sejour OQN
    // ------------------------------------------
    class RefInfosSejourExOqn
    {
        // pas obligatoire : attribut identifiant du sejour depuis OQN V9
        public string NO_ENTREE;
        public string NO_FACT;
        
        // obligatoire : pour reference de jointure
        public int	NO_SEQ_ENT;
		public int	NO_SEQ_FACT;
        public int NO_SEQ_SOUSEQ;
        
        // informations principalles du sejours
        public string IPP;
		public string SEXE;
		public DateTime	DAT_NAISS;
		public DateTime	DAT_ENT;
		public string MODENT_PROV;
		public DateTime	DAT_SOR;
		public string MODSOR_DEST;
        public string DER_SOUS_SEQ;
    }

    #endregion

    #region intermediate objects datastructures

    // ----------------------------------------------------
    // structure de donnees temporaire d'un record Traceur OQN
    // ----------------------------------------------------
	class InfosTraExOqn
    {
        /// <summary>
        /// Shared by every InfosTraExOqn parse in the process; Init must be called before each new
        /// file or numbering continues from the previous one.
        /// </summary>
        private static int _nolig;

        // no lig
        // cette donnees est une methode que j'ai trouve pour pouvoir trier ulterieurement ces infostra sur ce numero sinon l'ordre n'est
        // plus garanti et les requetes sql qui en decoulent sont faussees : ex : le 3 emme sequence ne sort plus forcement en derniere position
        public int NO_LIG;


        // Traceur (0-9) : N° entree :	[9] obligatoire
        public string NO_ENTREE;

        // Traceur (9-18) : N° Fact :	quand le sejour est facturé, il possede un no de facture et comme le NO_SEQ_ENT fait uniquement reference au 
		// no d'entree il faut aussi qu'il y ai la valeur du NO_PMSI. (C'est pour PP)        
		public string NO_FACT;

        // Traceur (18-23) : No sejour : Sequence d'entree :	 [5] obligatoire
        public int NO_SEQ_ENT;

        // Traceur (23-28) : No sejour : Sequence de facture	 [5]
        public int NO_SEQ_FACT;

        // Traceur (28-32) :[4] , no de sequence
        public string	NO_SEQ;

        // Traceur (32-36) :[4] , no de sous sequence
        public string NO_SOUS_SEQ;

        public int	NO_SEQ_SOUSEQ;

        // Traceur (36-56):[20] , IPP
        public string IPP;

        // Traceur (56-64): [8] , Date de naissance :  (8 caractères) : JJMMAAAA
        public DateTime	DAT_NAISS;
			
        // Traceur (64-72) : [8] , Date d'entrée :	 (8 caractères) : JJMMAAAA
		public DateTime	DAT_ENT;
			
        // Traceur (72-74) : [2] , Mode d'entree :		 (2 caractères)
		public string MODENT_PROV;
			
        // Traceur (74-82) : [8] , Date de sortie :		 (8 caractères) : JJMMAAAA
		public DateTime	DAT_SOR;
			
        // Traceur (82- 84) : [2] , Mode de sortie :		 (2 caractères)
		public string MODSOR_DEST;
			
        // Traceur (84-92) : [8] , Date séquence :	     (8 caractères) : JJMMAAAA
        public DateTime	DAT_DEB_SEQ;
			
        // Traceur (92-100) : [8] Date de fin de séquence  (8 caractères) : JJMMAAAA
		public DateTime	DAT_FIN_SEQ;
			
        // Traceur (100-108) : [8] Date debut sous sequence ( 8 caracteres) : JJMMAAAA
		public DateTime	DAT_DEB_SOUS_SEQ;
			
        // Traceur (108-116) : [8] Date fin sous séquence	( 8 caractères) : JJMMAAAA
		public DateTime	DAT_FIN_SOUS_SEQ;
			
        // Traceur (116-117) : [1] Code Sous-séquence :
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
            // Resets the line counter; call once before parsing a file so the first line gets
            // NO_LIG 1.
            _nolig = 0;
        }
        public static InfosTraExOqn Parse(string o)
        {
            // incrémente le numéro de la ligne à chaque nouveau record
            _nolig++;

            // if the o is the good length compute further
            if (o.Length == 117)
            {
                int nouniq = -1;
                try
                {
                    // Same key as the summary record: 4-digit sequence then 4-digit sub-sequence,
                    // e.g. "0002" and "0010" give 20010; -1 if either is not numeric.
                    nouniq = Convert.ToInt32( string.Format("{0}{1}", o.Substring(28, 4).Trim().PadLeft(4, '0'), o.Substring(32, 4).Trim().PadLeft(4, '0')));
                }
                catch 
                { 
                    nouniq = -1;
                }

                return new InfosTraExOqn()
                {
                    NO_LIG      = _nolig,

                    NO_ENTREE   = o.Substring(0, 9),
                    NO_FACT     = o.Substring(9, 9),
                    NO_SEQ_ENT  = Convert.ToInt32(o.Substring(18, 5)),
                    NO_SEQ_FACT = Convert.ToInt32(o.Substring(23, 5)),
                    NO_SEQ      = o.Substring(28, 4),
                    NO_SOUS_SEQ = o.Substring(32, 4),
                    NO_SEQ_SOUSEQ = nouniq,

                    IPP         = o.Substring(36, 20),
                    DAT_NAISS   = o.Substring(56, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    DAT_ENT     = o.Substring(64, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    MODENT_PROV = o.Substring(72, 2),
                    DAT_SOR     = o.Substring(74, 8).Parse2DateTimeOrDefault(Utils.DATE_FIN_DEFAUT),
                    MODSOR_DEST = o.Substring(82, 2) != "  " ? o.Substring(82, 2) : Utils.MODSOR_DEST_DEFAUT,

                    DAT_DEB_SEQ      = o.Substring(84, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    DAT_FIN_SEQ      = o.Substring(92, 8).Parse2DateTimeOrDefault(Utils.DATE_FIN_DEFAUT),
                    DAT_DEB_SOUS_SEQ = o.Substring(100, 8).Parse2DateTimeOrDefault(Utils.DATE_DEB_DEFAUT),
                    DAT_FIN_SOUS_SEQ = o.Substring(108, 8).Parse2DateTimeOrDefault(Utils.DATE_FIN_DEFAUT),

                    DER_SOUS_SEQ = o.Substring(116, 1)
                };
            }

            return null;
        }

        #endregion
    }
    #endregion

    #endregion
}
