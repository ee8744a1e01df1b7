using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.MSI
{
    /// <summary> Detects whether a Windows Installer operation is running. </summary>
    [ExcludeFromCodeCoverage]
    public class MsiInProgress : IMsiInProgress
    {
        private readonly ILogger<MsiInProgress> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiInProgress"/> class.
        /// </summary>
        /// <param name="logger">The logger</param>
        public MsiInProgress(ILogger<MsiInProgress> logger)
        {
            Enforce.NotNull(logger, nameof(logger));
            this.logger = logger;
        }

        /// <inheritdoc/>
        public bool MsiAlreadyRunning()
        {
            try
            {
                Mutex.TryOpenExisting("Global\\_MSIExecute", out Mutex msiAlreadyRunningMutex);
                ////MSI already running
                if (msiAlreadyRunningMutex != null)
                {
                    msiAlreadyRunningMutex.Dispose();
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Failed to detect Msi Running");
            }

            return false;
        }
    }
}
