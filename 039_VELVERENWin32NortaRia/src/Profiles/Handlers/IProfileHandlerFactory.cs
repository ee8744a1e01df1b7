/*
 * Contract for creating the profile handler for a given Characteristic.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.Profiles.Handlers
{
    public interface IProfileHandlerFactory
    {
        IProfileHandler CreateObject(Characteristic characteristic);
    }
}
