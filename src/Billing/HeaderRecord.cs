using System;

namespace Billing
{
    // ------------------------------------------
    // structure de donnees d'une sequence OQN
    // ------------------------------------------
    class HeaderRecord
    {
        // obligatoire : pour references de jointure
        public int	NO_SEQ_ENT;
		public int	NO_SEQ_FACT;
		public object NO_SEQ;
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
}
