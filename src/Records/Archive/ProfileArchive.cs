/*
 * A plain data holder of eleven public fields, with no methods or checks, so each field starts at
 * its type's default.
 */
using System;

namespace Records.Archive
{
    internal class ProfileArchive
    {
        public int Version;
        public int Rank;
        public string Label;
        public int Flags;
        public DateTime ArchivedAt;
        public DateTime CreatedAt;
        public string Region;
        public string Category;
        public string Summary;
        public string Notes;
        public string Reference;
    }
}
