using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// <see cref="IFtpWebRequest"/> over the framework's <see cref="FtpWebRequest"/>.
    /// </summary>
    public class FtpWebRequestWrapper : IFtpWebRequest
    {
        private readonly FtpWebRequest request;

        public FtpWebRequestWrapper(FtpWebRequest request)
        {
            this.request = request;
        }

        public string Method { get => request.Method; set => request.Method = value; }

        public ICredentials Credentials { get => request.Credentials; set => request.Credentials = value; }

        public bool EnableSsl { get => request.EnableSsl; set => request.EnableSsl = value; }

        public bool KeepAlive { get => request.KeepAlive; set => request.KeepAlive = value; }

        public async Task<IFtpWebResponse> GetResponseAsync() =>
            new FtpWebResponseWrapper((FtpWebResponse)await request.GetResponseAsync().ConfigureAwait(false));

        private sealed class FtpWebResponseWrapper : IFtpWebResponse
        {
            private readonly FtpWebResponse response;

            public FtpWebResponseWrapper(FtpWebResponse response)
            {
                this.response = response;
            }

            public Stream GetResponseStream() => response.GetResponseStream();

            public void Dispose() => response.Dispose();
        }
    }
}
