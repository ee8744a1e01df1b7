/*
 * Wraps an HMAC-keyed web request: one call supplies the URL, method, device id, key bytes,
 * content type, body and server time, and the other members compute the signature and get the
 * request stream or response.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper
{
    public interface IAwWebClient
    {
        void InitializeAwWebRequest(Uri pRequestUrl, string pRequestMethod, string deviceUdid, byte[] hmacKeyBytes, string contentType, byte[] requestBody, DateTime serverDateTime, string bundleId = "", string lanvaRenAuthToken = "");

        Task<System.IO.Stream> GetRequestStreamAsync();

        Task<WebResponse> GetResponseAsync();

        string ComputeSignature();
    }
}
