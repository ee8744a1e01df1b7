using VELVEREN.Win32.Utilities.Flags;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    /// <summary>
    /// The application deployment agent's flags (values of HKLM\SOFTWARE\LanvaRenMDM).
    /// </summary>
    public interface ISfdFlagHelper : IFlagHelper
    {
    }
}
