/*
 * Caches a classification of the machine's encryptable volumes, read from the drive details
 * provider in the constructor and again on each RefreshVolumes call. A refresh fills local lists
 * and assigns them to the fields only after enumeration finishes, so the properties show either
 * the previous set or the new one, never a half-built list. Fixed drives go to the fixed and
 * encryptable lists, and the boot volume to OperatingSystemVolume and the encryptable list. Any
 * other volume goes to the removable list when IsRemovableDrive is true and is dropped otherwise.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    public class VolumeProvider : IVolumeProvider
    {
        private readonly IDriveDetailsProvider driveDetailsProvider;
        /// <summary>
        /// Per instance. Wait(0) makes a refresh that finds another one running return at once
        /// without refreshing, instead of queueing.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        private IEncryptableVolume operatingSystemVolume;
        private IList<IEncryptableVolume> encryptableVolumes = new List<IEncryptableVolume>();
        private IList<IEncryptableVolume> removableVolumes = new List<IEncryptableVolume>();
        private IList<IEncryptableVolume> fixedVolumes = new List<IEncryptableVolume>();

        public VolumeProvider(IDriveDetailsProvider driveDetailsProvider)
        {
            this.driveDetailsProvider = driveDetailsProvider;
            RefreshVolumes();
        }
        /// <summary>
        /// These properties hand out the current list objects; a caller that kept one still holds
        /// the old list after a refresh swaps in new ones.
        /// </summary>
        public IList<IEncryptableVolume> EncryptableVolumes => encryptableVolumes;

        public IList<IEncryptableVolume> RemovableVolumes => removableVolumes;

        public IList<IEncryptableVolume> FixedVolumes => fixedVolumes;

        public IEncryptableVolume OperatingSystemVolume => operatingSystemVolume;
        public void RefreshVolumes()
        {
            if (semaphoreSlim.Wait(0))
            {
                var fixedVolumes = new List<IEncryptableVolume>();
                var encryptableVolumes = new List<IEncryptableVolume>();
                var removableVolumes = new List<IEncryptableVolume>();
                IEncryptableVolume operatingSystemVolume = null;

                try
                {
                    foreach (var encryptableVolume in driveDetailsProvider.GetEncryptableVolumes())
                    {
                        var volumeKind = (LanvaRen.UEM.SamplesDataModel.BitLocker.VolumeType)(int) encryptableVolume.VolumeType;

                        if (volumeKind == LanvaRen.UEM.SamplesDataModel.BitLocker.VolumeType.FixedDrive)
                        {
                            fixedVolumes.Add(encryptableVolume);
                            encryptableVolumes.Add(encryptableVolume);
                        }
                        else if (volumeKind == LanvaRen.UEM.SamplesDataModel.BitLocker.VolumeType.BootVolume)
                        {
                            // If several volumes report BootVolume, the last one enumerated is
                            // kept.
                            operatingSystemVolume = encryptableVolume;
                            encryptableVolumes.Add(encryptableVolume);
                        }
                        else if (encryptableVolume.IsRemovableDrive())
                        {
                            removableVolumes.Add(encryptableVolume);
                        }
                    }
                    this.fixedVolumes = fixedVolumes;
                    this.encryptableVolumes = encryptableVolumes;
                    this.removableVolumes = removableVolumes;
                    this.operatingSystemVolume = operatingSystemVolume;
                }
                catch(Exception ex)
                {
                    // On an exception the swap above is skipped, so the fields keep their earlier
                    // values and the error is only logged.
                    Log.Logger.LogError(ex, "Error while initializing VolumeProvider");
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            }
        }
    }
}
