using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsDeviceStatus
{
    /// <summary>
    /// Represents a class that implements the <see cref="IPersistenceStatusProcessor"/> interface.
    /// </summary>
    public class PersistenceStatusProcessor : IPersistenceStatusProcessor
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<PersistenceStatusProcessor> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistenceStatusProcessor"/> class.
        /// </summary>
        /// <param name="registryManager">The registry manager.</param>
        /// <param name="logger">The logger.</param>
        public PersistenceStatusProcessor(
            IRegistryManager registryManager,
            ILogger<PersistenceStatusProcessor> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Implementation of <see cref="IPersistenceStatusProcessor.Process(List{byte})"/> interface.
        /// </summary>
        /// <param name="windowsDeviceStatusSample">The <see cref="List{T}"/> of bytes and it know what.</param>
        public void Process(List<byte> windowsDeviceStatusSample)
        {
            PersistenceStatus persistenceStatus = ReadPersistenceStatus();
            AppendPersistenceStatus(windowsDeviceStatusSample, persistenceStatus);
        }

        /// <summary>
        /// Reads the <see cref="PersistenceStatus"/>.
        /// </summary>
        /// <returns>The <see cref="PersistenceStatus"/>.</returns>
        private PersistenceStatus ReadPersistenceStatus()
        {
            try
            {
                // A missing key is reported as NotFound, which is kept separate from a value that
                // is present but unreadable.
                using (RegistryKey localMachineRegistryKey = registryManager.OpenBaseKey())
                using (RegistryKey ddaSubKey = registryManager.OpenSubKey(localMachineRegistryKey, @"SOFTWARE\Dell\Deployment Agent\"))
                {
                    if (ddaSubKey is null)
                    {
                        return PersistenceStatus.NotFound;
                    }

                    // The value is read as text and must parse as an unsigned 16-bit number, so a
                    // missing value, negative number or non-numeric text gives InvalidFormat.
                    if (!ushort.TryParse(Convert.ToString(registryManager.GetValue(ddaSubKey, "DDAStatus")), out ushort intValue))
                    {
                        return PersistenceStatus.InvalidFormat;
                    }

                    // Any number in range is cast directly, even when it matches no named status.
                    return (PersistenceStatus)intValue;
                }
            }
            catch (Exception ex)
            {
                // Registry access failures become ReadError, so the caller still gets a status and
                // the byte list is always extended.
                logger.LogError(ex, "Error reading persistence status");
                return PersistenceStatus.ReadError;
            }
        }

        /// <summary>
        /// Append the <see cref="PersistenceStatus"/> to the <see cref="List{T}"/> of bytes.
        /// </summary>
        /// <param name="windowsSycurityInfoSample">The <see cref="List{T}"/> of bytes containing the Windows sample data.</param>
        /// <param name="persistenceStatus">The <see cref="PersistenceStatus"/>.</param>
        private void AppendPersistenceStatus(List<byte> windowsSycurityInfoSample, PersistenceStatus persistenceStatus)
        {
            // The status is written as two bytes in the machine's byte order, which is
            // little-endian on Windows. Values above 32767 keep their bits but are cast through
            // short.
            windowsSycurityInfoSample.AddRange(BitConverter.GetBytes((short)persistenceStatus));
        }
    }
}
