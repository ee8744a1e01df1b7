/*
 * Wraps three download steps: creating an HttpWebRequest for a URL, fetching its response, and
 * copying the response body into a file. DemProfileHandler calls them in that order.
 */
using System;
using System.IO;
using System.Net;


using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.DEM
{
    public class DemProfileHelper : IDemProfileHelper
    {
        private readonly ILogger<DemProfileHelper> logger;
        public DemProfileHelper(ILogger<DemProfileHelper> logger)
        {
            this.logger = logger;
        }

        public HttpWebRequest GetWebRequest(string url)
        {
            // The cast throws InvalidCastException for URL schemes that WebRequest.Create does not
            // map to HttpWebRequest, such as file URIs.
            return (HttpWebRequest)WebRequest.Create(url);
        }

        public WebResponse GetResponse(HttpWebRequest request)
        {
            return request.GetResponse();
        }

        public void CopyFileToDestination(WebResponse response, string path)
        {
            // File.Create overwrites any existing file at the path, so if the response has no
            // stream, an empty file is left behind.
            using (var outputStream = File.Create(path))
            {
                using (var responseStream = response.GetResponseStream())
                {
                    if (responseStream == null)
                    {
                        logger.LogError("Server Response : Null.");
                    }
                    else
                    {
                        responseStream.CopyTo(outputStream);
                    }

                    responseStream?.Close();
                    outputStream.Close();
                }
            }
        }
    }
}
