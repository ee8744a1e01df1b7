/*
 * Data contract holding the status and HResult of a failed update install.
 */
namespace EvviNo.Hub.DeviceState.OsUpdate
{
    [System.Runtime.Serialization.DataContract]
    public class InstallFailureDetails
    {
        [System.Runtime.Serialization.DataMember(Name = "status", IsRequired = false)]
        public string Status { get; set; }

        /// <summary>
        /// HResult is kept as a string, so nothing here parses it as a number.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "h_result", IsRequired = false)]
        public string HResult { get; set; }
    }
}
