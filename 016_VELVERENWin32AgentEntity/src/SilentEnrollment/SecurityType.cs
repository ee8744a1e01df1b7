namespace VELVEREN.Win32.Agent.Entity.SilentEnrollment
{
    /// <summary>
    /// A mechanism to specify that the device authentication type is either User Credentials or Device Certificate
    /// N -> No authentication
    /// D -> Device certificate
    /// B - > Both user credentials and device certificate.
    /// </summary>
    public enum SecurityType
    {
        N = 0,

        D,

        B,
        Select,
    }
}
