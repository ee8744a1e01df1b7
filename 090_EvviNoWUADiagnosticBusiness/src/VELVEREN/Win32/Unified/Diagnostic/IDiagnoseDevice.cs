namespace VELVEREN.Win32.Unified.Diagnostic
{
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;

    /// <summary>
    /// Defines device diagnosis methods.
    /// </summary>
    public interface IDiagnoseDevice
    {
        /// <summary>
        /// Generate device status report.
        /// </summary>
        void GenerateDeviceStatusReport();
    }
}
