/*
 * Reads security-related Windows state through CIM queries in three namespaces: antivirus products
 * known to Security Center, Defender preferences and Device Guard status. Each method opens and
 * disposes its own session, wraps the returned CimInstances in model objects, and returns either a
 * list or the first row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Management.Infrastructure;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.Providers
{
    [ExcludeFromCodeCoverage]
    public class WindowsProvider : IWindowsProvider
    {
        private const string Wql = "WQL";

        /// <summary>
        /// whereClause is appended after the class name exactly as given, so it has to carry its
        /// own WHERE keyword. An empty string or null returns every product.
        /// </summary>
        public ICollection<IAntivirusProduct> GetAntivirus(string whereClause)
        {
            var items = new List<IAntivirusProduct>();
            using (var cim = CimSession.Create(null))
            {
                // The namespace path names the local machine explicitly; on a machine called HOST
                // it becomes \\HOST\root\SecurityCenter2.
                var name = $@"\\{System.Environment.MachineName}\root\SecurityCenter2";
                var instances = cim.QueryInstances(name, Wql, $"SELECT * FROM AntivirusProduct {whereClause}");
                foreach (var instance in instances)
                {
                    var item = new AntivirusProduct(instance);
                    items.Add(instance.LoadProperties<IAntivirusProduct>(item));
                }
            }
            return items;
        }

        public IWindowsDefender GetDefender()
        {
            // Any exception from creating the session, querying or loading properties is swallowed
            // and turned into null, so a caller cannot tell a failure from a missing instance.
            try
            {
                using (var cim = CimSession.Create(null))
                {
                    var instances = cim.QueryInstances(@"Root\Microsoft\Windows\Defender", Wql, "SELECT * FROM MSFT_MpPreference");
                    var instance = instances.FirstOrDefault();
                    if (instance != null)
                    {
                        var item = new WindowsDefender(instance);
                        instance.LoadProperties<IWindowsDefender>(item);
                        return item;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Unlike GetDefender, this method does not catch failures, so they reach the caller.
        /// </summary>
        public IDeviceGuard GetDeviceGuard()
        {
            using (var cim = CimSession.Create(null))
            {
                var instances = cim.QueryInstances(@"Root\Microsoft\Windows\DeviceGuard", Wql, "SELECT * FROM Win32_DeviceGuard");
                var instance = instances.FirstOrDefault();
                if (instance != null)
                {
                    var item = new DeviceGuard(instance);
                    instance.LoadProperties<IDeviceGuard>(item);
                    return item;
                }
            }
            return null;
        }
    }
}
