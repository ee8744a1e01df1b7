/*
 * Declares an asynchronous contract that downloads a file from a source URL to a destination path,
 * returning a success flag paired with an HTTP status code.
 */
using BITSReference1_5;
using System;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using BITS_BOOL = System.Int32;
using HRESULT = System.Int32;

namespace EvviNo.Hub.UpdateManager.Bits
{
  public interface IBitsDownloader
  {
    Task<(bool isSuccess, HttpStatusCode statusCode)> DownloadFileAsync(string destinationPath, string sourceUrl, CancellationToken cancellationToken);
  }

}
