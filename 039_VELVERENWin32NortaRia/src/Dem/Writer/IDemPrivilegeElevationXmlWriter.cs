/*
 * Contract to write a profile's configuration, or remove it by profile id, reporting success as a
 * bool.
 */
using Core.Model.Dem;

namespace VELVEREN.Win32.NortaRia.Dem.Writer
{
    public interface IDemPrivilegeElevationXmlWriter
    {
        bool WriteConfiguration(DemPrivilegeElevationProfileEntity profile);
        bool RemoveConfiguration(string profileId);
    }
}
