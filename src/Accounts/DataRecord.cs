using System;

namespace Accounts
{
    // ----------------------------------------------------
    // structure de donnees temporaire d'un record RPSS OQN
    // ----------------------------------------------------
    class DataRecord // issues of join between sejour and sequence
    {
        // pas obligatoire : attribut identifiant du sejour depuis OQN V9
        public string Identifier;
        public string Category;
        
        // obligatoire pour jointure
        public int Quantity;
		public int Priority;
		public string Description;
		public string Location;
        public int Units;
        
        // informations principalles du sejour
        public string Customer;
		public string Supplier;
		public DateTime	OrderDate;
		public DateTime	ShipDate;
		public string Tracking;
		public DateTime	ReceivedDate;
		public string Channel;

		// informations principalles de la sequence
		public DateTime	StartDate;
		public DateTime	EndDate;

        // informations de la sous-sequence
        public DateTime DueDate;
		public DateTime	PaidDate;
		public string Contact;

		// informations principalles de la sequence
		public string Remarks;
		public string Currency;
		public string Tax;
        public string Discount;
        public string Subtotal;

        /// <summary>
        /// Filled from an anonymisation return record joined on the stay number; DELAI is -999 when
        /// that record's delay was not numeric.
        /// </summary>
        public string Memo;
        public int DELAI;
        public string Extra;
    }
}
