/*
 * Holds one profile as plain public fields with no behaviour; both timestamps stay
 * DateTime.MinValue until assigned.
 */
using System;

namespace Records.Profiles
{
    internal class ProfileRecord
    {
        public int Version;
        public string Title;
        public int Priority;
        public DateTime InstTime;
        public DateTime UpdatedAt;
        public string Owner;
        public string Region;
        public string Category;
        public string Summary;
        public string Notes;
    }
}
