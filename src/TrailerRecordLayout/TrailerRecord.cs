
namespace TrailerRecordLayout
{
    // -----------------------------------
    // structure de donnees d'une erreur ExDg
    // -----------------------------------
    class TrailerRecord
    {
        // no d'enregistrement a la ligne
        public int RecordCount;
        public int HashTotal;

        // code de l'erreur
        public object Footer;
    }
}
