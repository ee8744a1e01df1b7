namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// RequestHandler sends this with RestartNow set to true.
    /// </summary>
    public class WarmBootEntity : BaseProvisionEntity
    {
        /// <summary>
        /// Whether restart immediately.
        /// </summary>
        public bool RestartNow { get; set; }
    }
}
