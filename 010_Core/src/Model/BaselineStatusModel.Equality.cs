/*
 * Record of an installed baseline whose equality is decided by BaselineUniqueKey alone.
 */
using System;

namespace Core.Model
{
    public partial class BaselineStatusModel : IEquatable<BaselineStatusModel>
    {
        public string BaselineUniqueKey { get; set; }

        public string BaselineUuid { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string ResourceHash { get; set; }

        public DateTime InstallationTimeStamp { get; set; }

        public string DependantGpoAppIdsVersions { get; set; }

        public bool IsRemoved { get; set; }

        /// <summary>
        /// Compares only BaselineUniqueKey with string.Equals, which is ordinal and case-sensitive;
        /// name, version, hash, timestamp and removal flag are ignored.
        /// </summary>
        public bool Equals(BaselineStatusModel other)
        {
            return other != null && other.BaselineUniqueKey.Equals(BaselineUniqueKey);
        }
    }
}
