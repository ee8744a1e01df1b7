namespace C2CClientModule
{
    /// <summary>
    /// One AMT-related driver found on the device: its device name and driver version.
    /// </summary>
    public class AmtDriverInfo
    {
        public string DeviceName { get; set; }

        public string DriverVersion { get; set; }
    }
}
