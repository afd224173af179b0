/*
 * Plain holder for one input line's position, length, text and identifying codes.
 */
namespace RecordModels
{
    internal class RawRecord
    {
        public int Position;
        public int Length;
        public string Payload;
        public string LineNumber;
        public string FirstCode;
    }
}
