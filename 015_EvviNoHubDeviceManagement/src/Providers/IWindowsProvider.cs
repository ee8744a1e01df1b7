/*
 * Returns antivirus products for a where-clause string, plus Windows Defender and Device Guard
 * settings objects.
 */
using System.Collections.Generic;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.Providers
{
    public interface IWindowsProvider
    {
        ICollection<IAntivirusProduct> GetAntivirus(string whereClause);

        IWindowsDefender GetDefender();

        IDeviceGuard GetDeviceGuard();
    }
}
