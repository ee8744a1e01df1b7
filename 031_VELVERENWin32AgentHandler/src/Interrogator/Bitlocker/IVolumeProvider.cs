/*
 * Exposes get-only lists of encryptable, removable and fixed volumes, the operating system volume,
 * and a method that refreshes them.
 */
using System.Collections.Generic;

using EvviNo.Hub.Device.Management.Models;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    public interface IVolumeProvider
    {
        IList<IEncryptableVolume> EncryptableVolumes
        {
            get;
        }

        IList<IEncryptableVolume> RemovableVolumes
        {
            get;
        }

        IList<IEncryptableVolume> FixedVolumes
        {
            get;
        }

        IEncryptableVolume OperatingSystemVolume
        {
            get;
        }

        /// <summary>
        /// The properties expose only getters, so this is the declared way to update the volumes
        /// they list.
        /// </summary>
        void RefreshVolumes();
    }
}
