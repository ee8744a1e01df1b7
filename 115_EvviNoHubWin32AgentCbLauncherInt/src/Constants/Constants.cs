namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Constants;

    /// <summary>
    /// Shared by the settings, execution and resilience parts, so renaming a key or changing a
    /// command format affects every reader of the stored values.
    /// </summary>
    public class Constants
    {
        #region CbSensor Install Status

        public const string CbSensorInstallStatus = "CbSensorInstallStatus"; // StatusMessage of how far CbLauncher was able to go.

        #endregion

        #region URL Keys

        /// <summary>
        /// These keys are read as setting names, so they must match what the server sends exactly.
        /// </summary>
        public const string CbSensorMsiURL = "silentenrollment.cbsensorurl"; // URL to download Cb Sensor, alias of "Download URL".
        public const string CbSensorConfigURL = "silentenrollment.cbsensorconfigurl"; // URL to download Cb Sensor Config, alias of "Configure URL".

        #endregion

        #region CbLauncher Registry Keys

        /// <summary>
        /// The trailing backslash is part of the key path, so appending a value name must not add
        /// another separator.
        /// </summary>
        public const string CbLauncherKey = @"SOFTWARE\EvteTo, Inc.\CbLauncher\"; // Cb Launcher Registry Settings.

        // AW CbLauncher Registry Keys
        public const string CbLauncherInstallStatus = "Cb.InstallStatus"; // Read Installation Status from CbLauncher.
        public const string CbLauncherVersion = "Cb.LauncherVersion"; // Read the CbLauncher version.

        #endregion

        #region Retry Max Attempts

        /// <summary>
        /// With a limit of 2, the installer is started at most twice before giving up.
        /// </summary>
        public const int MaxRetryAttempts = 2;

        #endregion

        #region CbLauncher Installation Path and commands

        /// <summary>
        /// Placeholder {0} takes the Program Files directory, for example "C:\Program Files" gives
        /// "C:\Program Files\EvteTo\EvteTo Tools".
        /// </summary>
        public const string CbLauncherExecutableFolder = "{0}\\EvteTo\\EvteTo Tools"; // CbLauncherExecutable Folder typing "{ProgramFilesDir}\EvteTo\EvteTo Tools".
        public const string CbLauncherExecutableName = "cblauncher.exe"; // CbLauncher Executable used to invoke CbSensor Installs and also to Cleanup CB Launcher.
        public const string EvteToTools = "EvteTo Tools"; // EvteTo Tools in EvteToTools folder has the Launcher installed.

        // CbLauncherExecutable Commands
        public const string SensorInstallCommand = @" --installtype LORDADEX --installtask SENSOR_INSTALL --pkgurl ""{0}"" --cfgurl ""{1}""";
        /// <summary>
        /// The leading space lets the arguments be appended directly after the executable path.
        /// </summary>
        public const string CleanupCommand = @" --installtype LORDADEX --installtask CLEANUP";

        #endregion

        #region Process Timeouts

        /// <summary>
        /// All intervals are in milliseconds: 300000 is 5 minutes, 180000 is 3 minutes and 3600000
        /// is 1 hour.
        /// </summary>
        public const int CbLauncherProcessTimeOut = 300000; // We wait for upto 5 minutes for process to be successful.
        public const int CbLauncherProcessRetryTimeInterval = 180000; // We wait for upto 3 minutes and retry in case of any errors.
        public const int CbSensorResilienceInterval = 3600000; // We check every hour if CbLauncher is running fine after installation.

        #endregion

        #region Process Failure Errors

        /// <summary>
        /// These messages are the failure texts for a launch that never started and for one that
        /// ran past the timeout.
        /// </summary>
        public const string ProcessFailedTostart = "Failed to start the process.";
        public const string ProcessErrorTimeOut = "Maximum timeout Exceeded.";

        #endregion
    }
