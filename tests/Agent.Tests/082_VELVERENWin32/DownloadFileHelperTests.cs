using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Utilities.DownloadFileHelper;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The blob download of the baseline payloads, against a local HttpListener.
    /// </summary>
    public class DownloadFileHelperTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DownloadFileHelperTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task AFreshDownload_ReplacesALongerFileOfTheSameName()
        {
            Directory.CreateDirectory(folder);
            var target = Path.Combine(folder, "payload.zip");
            File.WriteAllText(target, "an older payload, longer than the new one");

            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var url = $"http://localhost:{((IPEndPoint)socket.LocalEndpoint).Port}/";
            socket.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                var served = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync().ConfigureAwait(false);
                    context.Response.Headers["Content-Disposition"] = "attachment; filename=\"payload.zip\"";
                    var body = Encoding.ASCII.GetBytes("new payload");
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                    context.Response.Close();
                });

                var helper = new DownloadFileHelper(new FileSystemWrapper(null, NullLogger<FileSystemWrapper>.Instance), NullLogger<DownloadFileHelper>.Instance);
                Assert.True(helper.DownloadFileFromBlobUrl(url + "blob", folder, false));
                await served;
            }

            Assert.Equal("new payload", File.ReadAllText(target));
        }
    }
}
