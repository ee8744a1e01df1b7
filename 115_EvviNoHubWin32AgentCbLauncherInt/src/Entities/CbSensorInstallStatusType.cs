namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Entities;

/// <summary>
/// The Sensor Integration Status set at each state of the Cb Sensor Install Process.
/// </summary>
public enum CbSensorInstallStatusType
{
    /// <summary>
    /// The CbLauncher status key is missing.
    /// </summary>
    CbLauncherStatusKeyMissing = 0,
    
    /// <summary>
    /// Catches any failures during Launcher execution. Probably the request was valid but something failed.
    /// </summary>
    CbLauncherExecutionFailed = 3011,
    
    /// <summary>
    /// If the client says CbSensor is required(API Invoked) but if the File is not Installed yet.
    /// </summary>
    NotInstalledError = 3012,
    
    /// <summary>
    /// Initialization of the Logical Agent Executable, Setting up logs, and librarires etc,
    /// </summary>
    SensorInitializationInit = 3013,
    
    /// <summary>
    /// Reads the CbSensor from Registry(can be set by Guest Cusotmization or by Agent).
    /// </summary>
    SensorInstallParamsRead = 3014,
    
    /// <summary>
    /// Download package is done to temporarrily download the file to temp path before its fed into the signature verification process.
    /// </summary>
    SensorDownloadPackageComplete = 3015,
    
    /// <summary>
    /// Downloading the package to the temp path failed.
    /// </summary>
    SensorDownloadPackageFailedError = 3016,

    /// <summary>
    /// Download config is done to temporarrily download the file to temp path before its fed into the signature verification process.
    /// </summary>
    SensorDownloadConfigComplete = 3017,
    
    /// <summary>
    /// Downloading the config to the temp path failed.
    /// </summary>
    SensorDownloadConfigFailedError = 3018,
    
    /// <summary>
    /// Signature verification of the signed digest on the file that was download to temp path.
    /// </summary>
    SensorSignVerificationFailedError = 3019,
    
    /// <summary>
    /// Signature verification of the signed digest on the file successful.
    /// </summary>
    SensorSignVerificationComplete = 3020,
    
    /// <summary>
    /// Signature verification of the signed digest on the config that was download to temp path.
    /// </summary>
    SensorConfigSignVerificationFailedError = 3021,
    
    /// <summary>
    /// Signature verification of the signed digest on the config was successful.
    /// </summary>
    SensorConfigSignVerificationComplete = 3022,
    
    /// <summary>
    /// After sig verification, unpack the verified sensor.
    /// </summary>
    SensorPackageUnpackComplete = 3023,
    
    /// <summary>
    /// After sig verification, unpack the verified sensor failed.
    /// </summary>
    SensorPackageUnpackFailedError = 3024,

    /// <summary>
    /// If the CbSensor Publisher doesn't match the expected Publisher.
    /// </summary>
    SensorDisallowedError = 3025,
    
    /// <summary>
    /// If the CbSensor is already installed, don't Install it again just state that its already installed.
    /// </summary>
    SensorAlreadyInstalled = 3026,
    
    /// <summary>
    /// If the sensor install completed, register the installed file. Can also use msi log method to verify install.
    /// </summary>
    SensorInstallationSuccess = 3027,
    
    /// <summary>
    /// If the sensor install failed, check the msi log to understand why.
    /// </summary>
    SensorInstallationFailedError = 3028,
    
    /// <summary>
    /// When the Client Checks If GuestCustomization Install is in progress and does wait for it to finish.
    /// </summary>
    GuestCustomizationInProgress = 3029
}
