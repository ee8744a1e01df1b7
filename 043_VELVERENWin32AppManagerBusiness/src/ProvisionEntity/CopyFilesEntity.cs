namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// Parsed from the SOURCE and TARGET params. Both stay null if parsing failed.
    /// </summary>
    public class CopyFilesEntity : BaseProvisionEntity
    {
        /// <summary>
        /// Source folder
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Destination folder
        /// </summary>
        public string Target { get; set; }
    }
}
