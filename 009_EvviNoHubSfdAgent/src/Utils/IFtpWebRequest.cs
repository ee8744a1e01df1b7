/*
 * FTP request abstraction: callers set method, credentials, SSL and keep-alive, then await
 * GetResponseAsync for a disposable response.
 */
using System.Net;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface IFtpWebRequest
    {
        string Method { get; set; }
        ICredentials Credentials { get; set; }
        bool EnableSsl { get; set; }
        bool KeepAlive { get; set; }
        Task<IFtpWebResponse> GetResponseAsync();
    }
}
