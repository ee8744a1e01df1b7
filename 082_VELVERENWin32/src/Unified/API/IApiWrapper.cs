using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;

namespace VELVEREN.Win32.Unified.API
{
    public interface IApiWrapper
    {
        Task<string> HmacPostAsync(string postUrl, string udid, string content, string hmac, string bundleId, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true, bool popNotificationForForbiddenResponse = false);

        Task<DeviceSensorResponseWrapper> DeviceSensorPostAsync(string postUrl, string udid, string content, string hmac, string bundleId, DateTime serverDateTime, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true);

        Task<string> HmacPostAsync(string postUrl, string udid, byte[] content, string hmac, string bundleId, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true);

        Task<string> GetDataAsync(string url);
    }
}
