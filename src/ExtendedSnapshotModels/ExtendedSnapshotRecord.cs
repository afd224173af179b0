/*
 * Holds one extended snapshot entry as public mutable fields with no constructor, methods or
 * checks, so every field keeps its default until a caller assigns it.
 */
using System;
namespace ExtendedSnapshotModels {
    class ExtendedSnapshotRecord
    {
        public string Code;
        public string Label;
        public int Priority;
        public int Rank;
        public string Owner;
        public string Region;
        public int Sequence;
        public string Note;
        public string Location;
        /// <summary>
        /// DateTime is a value type, so unset times read as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime StartedAt;
        public DateTime EndedAt;
        public string Reference;
        public DateTime ScheduledAt;
        public string Summary;
        public DateTime ReviewedAt;
        public DateTime ClosedAt;
        public DateTime ArchivedAt;
        public DateTime ExpiresAt;
        public string Host;
        public string Endpoint;
        public string Channel;
        public string Group;
        public string Segment;
        public string Format;
        public string Checksum;
        public int Revision;
        public string Signature;
    }
}
