using System;
using System.Net;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    public interface IWebProxyAsync : IWebProxy
    {
        Uri Server { get; set; }

        IWebProxy WebProxy { get; }

        Task InitializeAsync();

        Task<Uri> GetProxyAsync(Uri destinationUri);
    }
}
