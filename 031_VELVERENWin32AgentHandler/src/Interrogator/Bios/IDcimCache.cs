/*
 * Declares a string-keyed cache of BIOS attributes, a call that builds it, two lookups fed by a
 * class table, and asynchronous writers for attributes, charge limits and peak-shift schedules.
 */
using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public interface IDcimCache
    {
        /// <summary>
        /// Attribute cache.
        /// </summary>
        IDictionary<string, IBiosAttribute> Cache
        {
            get;
            set;
        }

        bool BuildDcimCache();

        void GetBiosAttributeValues(IDictionary<string, List<string>> classTable, string attrName);

        void GetSystemProperties(IDictionary<string, List<string>> classTable, string className, string propName);

        Task<bool> SetBIOSAttributeAsync(string attributeName, string attributeValue, string password, bool knownValue);

        /// <summary>
        /// Each tuple pairs a string with a nullable limit, so any entry may carry no limit; one
        /// password covers the whole array.
        /// </summary>
        Task<bool> SetCustomChargeLimitsAsync((string primaryStart, int? startLimit)[] chargeLimits, string password);

        Task<bool> SetPeakShiftScheduleAsync(Dictionary<string, int[]> peakShiftSchedule, string password);
    }
}
