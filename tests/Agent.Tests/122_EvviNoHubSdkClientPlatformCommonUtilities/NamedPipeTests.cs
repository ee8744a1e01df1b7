using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
using Xunit;

namespace Agent.Tests.ClientPlatformCommonUtilities
{
    public class NamedPipeTests
    {
        /// <summary>
        /// The client's end, speaking the same message frames as the host's ServerPipe.
        /// </summary>
        private class ClientEnd : BasicPipe
        {
            public ClientEnd(string pipeName)
            {
                var stream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                stream.Connect(5000);
                Pipe = stream;
                Task.Run(ReadMessagesAsync);
            }
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            return await task;
        }

        [Fact]
        public async Task HostAndClientExchangeMessagesOverANamedPipe()
        {
            var pipeName = "hubtest_" + ObjectId.GenerateNewId();
            var connected = new TaskCompletionSource<bool>();
            var request = new TaskCompletionSource<byte[]>();
            var closed = new TaskCompletionSource<bool>();
            using (var server = new ServerPipe(pipeName))
            {
                server.Connected += (s, e) => connected.TrySetResult(true);
                server.DataReceived += (s, e) => request.TrySetResult(e.Data);
                server.PipeClosed += (s, e) => closed.TrySetResult(true);
                var listening = Task.Run(server.StartAsync);

                var reply = new TaskCompletionSource<byte[]>();
                using (var client = new ClientEnd(pipeName))
                {
                    client.DataReceived += (s, e) => reply.TrySetResult(e.Data);
                    Assert.True(await Within(connected.Task));
                    Assert.True(server.ConnectedTimestamp <= DateTime.UtcNow);

                    // A message larger than the pipe buffers arrives whole.
                    var big = Encoding.UTF8.GetBytes(new string('x', 100000));
                    await client.WriteBytesAsync(big);
                    Assert.Equal(big, await Within(request.Task));

                    await server.WriteBytesAsync(Encoding.UTF8.GetBytes("pong"));
                    Assert.Equal("pong", Encoding.UTF8.GetString(await Within(reply.Task)));

                    // The host can tell which program is at the other end: this test's own.
                    var clientPath = new PipeAuthentication().GetClientExecutablePath(server.Pipe.SafePipeHandle);
                    Assert.True(File.Exists(clientPath), clientPath);
                }

                // The client going away closes the host's end and cancels its work.
                Assert.True(await Within(closed.Task));
                Assert.True(server.Cancellation.IsCancellationRequested);
                await listening;
            }
        }

        [Fact]
        public async Task ClosingAListeningPipeCancelsIt()
        {
            var server = new ServerPipe("hubtest_" + ObjectId.GenerateNewId());
            var listening = Task.Run(server.StartAsync);
            server.Close(true);
            Assert.True(server.Cancellation.IsCancellationRequested);
            Assert.Same(listening, await Task.WhenAny(listening, Task.Delay(10000)));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => server.WriteBytesAsync(new byte[1]));
        }

        [Theory]
        [InlineData("/opt/hub/hub.exe", "hub.exe", "/opt/hub", AuthenticationStatus.AuthenticatedClient)]
        [InlineData("/opt/hub/hub.exe", null, "/opt/hub/", AuthenticationStatus.AuthenticatedClient)]
        [InlineData("/opt/hub/HUB.EXE", "hub.exe", "/OPT/HUB", AuthenticationStatus.AuthenticatedClient)]
        [InlineData("/opt/other/hub.exe", "hub.exe", "/opt/hub", AuthenticationStatus.AccessDenied)]
        [InlineData("/opt/hub/tool.exe", "hub.exe", "/opt/hub", AuthenticationStatus.AccessDenied)]
        [InlineData("", null, "/opt/hub", AuthenticationStatus.AccessDenied)]
        public void OnlyTheExpectedExecutableIsAuthenticated(string exePath, string name, string path, AuthenticationStatus expected)
        {
            using (var pipe = new ServerPipe("hubtest_" + ObjectId.GenerateNewId()))
            {
                pipe.ValidateAssembly(exePath, name, path, null, "test");
                Assert.Equal(expected, pipe.Status);
                Assert.Equal(expected == AuthenticationStatus.AuthenticatedClient, pipe.IsAuthenticated);
            }
        }
    }
}
