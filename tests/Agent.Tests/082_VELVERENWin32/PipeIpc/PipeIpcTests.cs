using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AdvancedRemoteManagement;
using VELVEREN.Win32.Utilities.Pipes;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using EvviNo.Hub.Common;
using Xunit;
using HubApi = EvviNo.Hub.HubApi.Common;

namespace Agent.Tests.Win32Utilities.PipeIpc
{
    /// <summary>
    /// The agent's local pipe IPC: <see cref="IpcHelperLite"/> on the client end, <see cref="StreamString"/>
    /// on a pipe made by <see cref="NamedPipeServerStreamFactory"/> on the server end, and the Hub app's client
    /// speaking to the same server.
    /// </summary>
    public class PipeIpcTests
    {
        /// <summary>Reverses the bytes, so protected text differs from the plain text and comes back on unprotect.</summary>
        private class ReversingProtector : IProtectedDataWrapper
        {
            public bool ProtectedDataDisabled => false;

            public byte[] Protect(byte[] userData, byte[] optionalEntropy = null, bool isCurrentUserScope = true) => Enumerable.Reverse(userData).ToArray();

            public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy = null, bool isCurrentUserScope = true) => Enumerable.Reverse(encryptedData).ToArray();
        }

        /// <summary>Hands out its content one byte per read and fails a read past the end.</summary>
        private class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] content) : base(content)
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (Position == Length)
                {
                    throw new InvalidOperationException("read past the message");
                }

                return base.Read(buffer, offset, 1);
            }
        }

        private static readonly StreamStringFactory Factory = new StreamStringFactory(new DebugProtectedDataWrapper());

        private static string NewPipeName() => "test-" + Guid.NewGuid().ToString("N");

        private static IpcHelperLite NewClient() => new IpcHelperLite(NullLogger<IpcHelperLite>.Instance, Factory);

        /// <summary>Serves one request on <paramref name="pipeName"/> the way the agent's pipe server does.</summary>
        private static async Task<string> ServeOnceAsync(string pipeName, Func<string, object> answer, IStreamStringFactory factory = null)
        {
            var server = new NamedPipeServerStreamFactory().CreatePipeServerStream(pipeName, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 1024, 1024, null);
            await server.WaitForConnectionAsync(CancellationToken.None);
            using (var streamString = (factory ?? Factory).Create(server.ServerStream))
            {
                var request = await streamString.ReadAsync();
                await streamString.WriteAsync(answer(request));
                return request;
            }
        }

        private static async Task<T> WithServerAsync<T>(Func<string, object> answer, Func<string, Task<T>> client)
        {
            var pipeName = NewPipeName();
            var server = Task.Run(() => ServeOnceAsync(pipeName, answer));
            var result = await client(pipeName);
            await server;
            return result;
        }

        [Fact]
        public async Task AgentClient_SendsRequest_AndGetsTheServersAnswer()
        {
            var response = await WithServerAsync(
                request => new IpcResponse(false, "got " + JsonConvert.DeserializeObject<IpcEntity>(request).RequestObject),
                pipe => NewClient().SendIpcMessageAsync<IpcResponse>(pipe, new IpcEntity { IpcTypes = IpcTypes.LocalSystemRequest, RequestObject = "StopService" }, CancellationToken.None));

            Assert.Equal("got StopService", response.Response);
        }

        [Fact]
        public async Task HubAppClient_SpeaksTheSameWireFormat_EvenWithNonAsciiText()
        {
            string received = null;
            var hubClient = new HubApi.IpcHelperLite(new HubApi.ProtectedDataWrapper(), NullLogger<HubApi.IpcHelperLite>.Instance);

            var response = await WithServerAsync(
                request => { received = request; return new IpcResponse { Response = "Zürich café" }; },
                pipe => hubClient.SendIpcMessageAsync<HubApi.IpcResponse>(pipe, new HubApi.IpcEntity { RequestObject = "ping" }, CancellationToken.None));

            Assert.Equal("ping", JsonConvert.DeserializeObject<IpcEntity>(received).RequestObject);
            Assert.Equal("Zürich café", response.Response);
        }

        [Fact]
        public async Task LargeMessage_ArrivesWhole_ThroughSmallPipeBuffers()
        {
            var big = new string('x', 200_000);
            var response = await WithServerAsync(
                request => new IpcResponse { Response = JsonConvert.DeserializeObject<IpcEntity>(request).RequestObject },
                pipe => NewClient().SendIpcMessageAsync<IpcResponse>(pipe, new IpcEntity { RequestObject = big }, CancellationToken.None));

            Assert.Equal(big, response.Response);
        }

        [Fact]
        public async Task HubAppClient_ReadsALongAnswerWhole()
        {
            var big = new string('x', 200_000);
            var hubClient = new HubApi.IpcHelperLite(new HubApi.ProtectedDataWrapper(), NullLogger<HubApi.IpcHelperLite>.Instance);

            var response = await WithServerAsync(
                request => new IpcResponse { Response = big },
                pipe => hubClient.SendIpcMessageAsync<HubApi.IpcResponse>(pipe, new HubApi.IpcEntity(), CancellationToken.None));

            Assert.Equal(big, response.Response);
        }

        [Fact]
        public async Task AFailedAnswer_ArrivesFailed()
        {
            var response = await WithServerAsync(
                request => new IpcResponse(true),
                pipe => NewClient().SendIpcMessageAsync<IpcResponse>(pipe, new IpcEntity(), CancellationToken.None));

            Assert.True(response.IsFailed);
        }

        [Fact]
        public void Reader_StopsAtTheEndOfTheJsonValue_IgnoringBracesAndQuotesInStrings()
        {
            var json = "{\"a\":\"} ] \\\" {\",\"b\":[1,{\"c\":\"\\\\\"}]}";

            using (var streamString = Factory.Create(new TrickleStream(Encoding.ASCII.GetBytes(json))))
            {
                Assert.Equal(json, streamString.Read());
            }
        }

        [Fact]
        public async Task ProtectedData_OnBothEnds_RoundTrips_AndHidesTheText()
        {
            var factory = new StreamStringFactory(new ReversingProtector());
            var wire = new MemoryStream();
            using (var writer = factory.Create(wire))
            {
                writer.UserProtectedData = true;
                await writer.WriteAsync(new IpcEntity { RequestObject = "secret" });

                Assert.DoesNotContain("secret", Encoding.ASCII.GetString(wire.ToArray()));

                wire.Position = 0;
                var reader = factory.Create(wire);
                reader.UserProtectedData = true;
                Assert.Equal("secret", JsonConvert.DeserializeObject<IpcEntity>(await reader.ReadAsync()).RequestObject);
            }
        }

        [Fact]
        public async Task NoServer_ConnectTimesOut()
        {
            await Assert.ThrowsAsync<TimeoutException>(() => NewClient().SendIpcMessageAsync<IpcResponse>(NewPipeName(), new IpcEntity(), CancellationToken.None, 200));
            Assert.False(NewClient().CheckConnection(NewPipeName()));
        }

        [Fact]
        public async Task AssistStream_FramesMessages_AndReadsThemBackWithoutTheBufferTail()
        {
            var framer = new Framer();
            var wire = new MemoryStream();
            var assist = new StreamStringAssistFactory(framer);

            await assist.Create(wire).WriteAsync(new IpcEntity { RequestObject = "connect" });
            Assert.Equal(wire.Length - 4, BitConverter.ToInt32(wire.ToArray(), 0));

            wire.Position = 0;
            var text = await assist.Create(wire).ReadAsync();
            Assert.Equal("connect", JsonConvert.DeserializeObject<IpcEntity>(text).RequestObject);
        }
    }
}
