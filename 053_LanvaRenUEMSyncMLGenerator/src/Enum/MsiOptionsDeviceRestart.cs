namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Device restart choice after an MSI install or uninstall, as stored in the deployment
    /// options.
    /// </summary>
    public enum MsiOptionsDeviceRestart
    {
        DoNotRestart,
        RestartOnReturnCodeName,
        RestartDevice
    }
}
