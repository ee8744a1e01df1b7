/*
 * Contract for creating a Dcu command installer for a given Dcu version and helper.
 */
using System;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public interface IDcuCmdInstallerFactory
    {
        IDcuCmdInstaller CreateObject(Version dcuVersion, IDcuHelper dcuHelper);
    }
}
