namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    /// <summary>
    /// provides options for the level of power required prior to performing installation of files downloaded
    /// by this job.
    /// </summary>
    public enum RequiredPowerLevel
    {
        /// <summary>Device may only be installed while on AC power.</summary>
        ACOnly = 1,

        /// <summary>Device may not be installed while on battery unless battery is full.</summary>
        ACOrFullBattery = 3
    }
}
