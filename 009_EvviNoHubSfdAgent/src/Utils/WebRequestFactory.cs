/*
 * Builds an FTP request for a URI and wraps it behind IFtpWebRequest.
 */
using System;
using System.Net;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public class WebRequestFactory : IWebRequestFactory
    {
        public IFtpWebRequest CreateFtpWebRequest(Uri uri) => new FtpWebRequestWrapper((FtpWebRequest)WebRequest.Create(uri));
    }
}
