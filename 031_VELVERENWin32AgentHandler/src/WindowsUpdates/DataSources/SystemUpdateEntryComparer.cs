/*
 * Treats two update entries as equal when their article ID and status match, ignoring letter case,
 * so hash-based collections can key entries by those two fields.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources
{
    internal class SystemUpdateEntryComparer : IEqualityComparer<SystemUpdateEntry>
    {
        public bool Equals(SystemUpdateEntry x, SystemUpdateEntry y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            // Primary update data points: ArticleId and Status
            return string.Equals(x.ArticleId, y.ArticleId, StringComparison.OrdinalIgnoreCase) && string.Equals(x.Status, y.Status, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The hash comes from an anonymous object holding the upper-cased article ID and status,
        /// so entries that differ only in case, which Equals accepts, share a hash; a null field
        /// stays null in the key.
        /// </summary>
        public int GetHashCode(SystemUpdateEntry obj)
        {
            var hashKey = new
            {
                ArticleID = obj.ArticleId?.Trim().ToUpper(),
                Status = obj.Status?.ToUpperInvariant()
            };

            return hashKey.GetHashCode();
        }
    }
}
