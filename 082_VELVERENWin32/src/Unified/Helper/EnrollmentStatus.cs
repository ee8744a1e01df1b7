namespace VELVEREN.Win32.Unified.Helper
{
    /// <summary>
    /// Models of the server's enrollment status answers.
    /// </summary>
    public static class EnrollmentStatus
    {
        /// <summary>
        /// A device setting and its value (e.g. "groupcode" and the group id) as the status endpoint returns it.
        /// </summary>
        public class StatusResponse
        {
            public string DeviceSetting { get; set; }

            public string SettingValue { get; set; }
        }
    }
}
