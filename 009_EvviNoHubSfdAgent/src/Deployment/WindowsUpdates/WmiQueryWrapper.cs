/*
 * Runs WMI queries through System.Management and turns each returned ManagementObject into a
 * WmiQueryResult holding its property names and values. ExecuteQuery rejects blank queries, then
 * drains the lazy iterator ExecuteQueryInternal inside a try, so errors raised while enumerating
 * are logged and reported as an empty sequence. ConvertToWmiQueryResult copies properties and then
 * disposes each object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using EvviNo.Hub.SfdAgent.Diagnostics;
using static EvviNo.Hub.SfdAgent.Diagnostics.Logger;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Wrapper for WMI queries using System.Management.
    /// Excluded from direct code coverage because it directly instantiates WMI types
    /// and cannot be meaningfully unit-tested without a live WMI connection.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class WmiQueryWrapper : IWmiQueryWrapper
    {
        /// <summary>
        /// Executes a WMI query and returns a strongly-typed result.
        /// </summary>
        /// <param name="query">The WMI query string.</param>
        /// <returns>A list of WMI query results.</returns>
        public IEnumerable<WmiQueryResult> ExecuteQuery(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                TraceSource.Warning("WMI query string is null or empty.");
                return Enumerable.Empty<WmiQueryResult>();
            }

            try
            {
                TraceSource.Verbose($"Executing WMI query: {query}");
                // ToList forces the iterator to run here; returning the lazy sequence would move
                // enumeration, and its exceptions, outside this try and keep the searcher open
                // until the caller finished.
                return ExecuteQueryInternal(query).ToList();
            }
            catch (Exception ex)
            {
                TraceSource.Error($"Error executing WMI query '{query}': {ex.Message}");
                return Enumerable.Empty<WmiQueryResult>();
            }
        }

        private static IEnumerable<WmiQueryResult> ExecuteQueryInternal(string query)
        {
            // Because this method yields, searcher and collection are disposed only when
            // enumeration ends, which the ToList above guarantees.
            using (var searcher = new ManagementObjectSearcher(query))
            {
                using (var collection = searcher.Get())
                {
                    foreach (var obj in collection)
                    {
                        // Items that are not ManagementObject instances are skipped.
                        if (obj is ManagementObject managementObject)
                        {
                            yield return ConvertToWmiQueryResult(managementObject);
                        }
                    }
                }
            }
        }

        private static WmiQueryResult ConvertToWmiQueryResult(ManagementObject managementObject)
        {
            var result = new WmiQueryResult();

            if (managementObject == null)
            {
                TraceSource.Warning("ConvertToWmiQueryResult called with null ManagementObject.");
                return result;
            }

            try
            {
                // If reading a property throws partway, the properties copied so far stay in
                // result, so a partial result is returned rather than none.
                foreach (PropertyData property in managementObject.Properties)
                {
                    result.SetProperty(property.Name, property.Value);
                }
            }
            catch (Exception ex)
            {
                TraceSource.Warning($"Error extracting properties from ManagementObject: {ex.Message}");
            }
            finally
            {
                // Runs in finally so each object is disposed whether copying succeeded or failed.
                managementObject.Dispose();
            }

            return result;
        }
    }
}
