
namespace TrailerRecordLayout
{
    // -----------------------------------
    // structure de donnees d'une erreur ExDg
    // -----------------------------------
    class TrailerRecord
    {
        // no d'enregistrement a la ligne
        public int StayNumber;
        public int SeqSousSeqNumber;

        // code de l'erreur
        public object ErrorCode;
    }
}
