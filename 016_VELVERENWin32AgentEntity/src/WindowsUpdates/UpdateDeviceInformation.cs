/*
 * Holds basic device and OS details as plain properties, mostly strings.
 */
namespace VELVEREN.Win32.Agent.Entity.WindowsUpdates
{
    /// <summary>
    /// basic information related to Device fetched from system in local machine
    /// </summary>
    public class UpdateDeviceInformation
    {
        public string DeviceFriendlyName { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceModel { get; set; }
        public string OSProcessorArchitecture { get; set; }
        public string OSDisplayName { get; set; }
        /// <summary>
        /// Only the build number is an int; the revision stays a string, so comparing revisions as
        /// numbers needs parsing first.
        /// </summary>
        public int OSVersionBuild { get; set; }
        public string OSVersionDisplayName { get; set; }
        public string OSVersionRevision { get; set; }        
    }
}
