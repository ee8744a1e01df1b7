/*
 * Creates an IFtpWebRequest for a given URI.
 */
using System;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface IWebRequestFactory
    {
        IFtpWebRequest CreateFtpWebRequest(Uri uri);
    }
}
