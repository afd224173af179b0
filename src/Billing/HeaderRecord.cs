using System;

namespace Billing
{
    // ------------------------------------------
    // structure de donnees d'une sequence OQN
    // ------------------------------------------
    class HeaderRecord
    {
        // obligatoire : pour references de jointure
        public int	RecordType;
		public int	SequenceNumber;
		public object Title;
        public int Revision;
		
        // informations principalles de la sequence
        public DateTime	CreatedOn;
		public DateTime	ExpiresOn;
		public string Sender;
		public string Receiver;
		public string Notes;
        public string Signature;
        public string Checksum;
    }
}
