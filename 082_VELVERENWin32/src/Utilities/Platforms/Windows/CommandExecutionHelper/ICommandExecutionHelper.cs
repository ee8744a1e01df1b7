/*
 * Declares HTTP helpers for a device and bundle. They send HMAC-signed GET and POST requests, make
 * a sensor-specific POST that takes the server time, store the server version and write an XML
 * value to the registry.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using EvviNo.Hub.Device.Management;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper
{
    public interface ICommandExecutionHelper
    {
        /// <summary>
        /// The token defaults to an empty string, the body is included in the signature by default,
        /// and no notification is raised for forbidden responses unless asked.
        /// </summary>
        Task<string> HmacGetAsync(string getUrl, string udid, string hmac, string bundleId, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true, bool popNotificationForForbiddenResponse = false);
        
        Task<string> HmacPostAsync(string postUrl, string udid, byte[] contentBytes, string hmac, string bundleId, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true, bool popNotificationForForbiddenResponse = false);
        
        /// <summary>
        /// Unlike the string-returning calls, this one takes an explicit server DateTime and
        /// returns a typed response wrapper.
        /// </summary>
        Task<DeviceSensorResponseWrapper> DeviceSensorPostAsync(string postUrl, string udid, byte[] contentBytes, string hmac, string bundleId, System.DateTime serverDateTime, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true);
        
        Task StoreServerVersionAndHandleServerUpgradeAsync(string serverVersion);
        
        Task<bool> WriteToRegistryAsync(string xmlValue);
    }
}
