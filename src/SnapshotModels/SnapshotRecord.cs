/*
 * Holds one snapshot entry as public mutable fields with no logic; unset strings stay null and
 * unset numbers zero.
 */
using System;
namespace SnapshotModels {
    class SnapshotRecord
    {
        public int Id;
        public int Version;
        public string Title;
        public int Count;
        public DateTime CreatedAt;
        public DateTime UpdatedAt;
        public string Author;
        public string Source;
        public string Category;
        public string Description;
        public string Tag;
    }
}
