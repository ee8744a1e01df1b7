/*
 * Contract wrapping HttpWebRequest creation, response retrieval and copying a response to a file
 * path.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Net;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.DEM
{
    public interface IDemProfileHelper
    {
        HttpWebRequest GetWebRequest(string url);
        WebResponse GetResponse(HttpWebRequest request);
        void CopyFileToDestination(WebResponse response, string path);
    }
}
