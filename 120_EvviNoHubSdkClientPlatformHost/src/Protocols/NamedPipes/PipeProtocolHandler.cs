/*
 * Adapts one server named pipe to the IProtocolHandler contract. Outgoing HubMessages are wrapped,
 * serialized with protobuf and written to the pipe. Responses are read from ResponseBuffer, which
 * this class only consumes and never fills. Disposing the handler also disposes the pipe and the
 * connect event.
 */
using System;
using System.Threading.Tasks.Dataflow;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using System.Threading.Tasks;
using System.Threading;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host.Protocols.NamedPipes
{
    class PipeProtocolHandler : DisposableBase, IProtocolHandler
    {
        public ServerPipe Pipe { get; private set; }
        public Task MessageStreamTask { get; set; }
        /// <summary>
        /// Starts unsignaled; this class never sets it or waits on it, and only disposes it.
        /// </summary>
        public ManualResetEvent WritePipeConnectedEvent { get; private set; } = new ManualResetEvent(false);
        /// <summary>
        /// Unbounded queue: whoever holds the handler posts responses here, and GetNextResponse
        /// takes them in arrival order.
        /// </summary>
        public BufferBlock<HubResponse> ResponseBuffer { get; } = new BufferBlock<HubResponse>();

        /// <summary>
        /// Tags every log line of this handler with the pipe's connection id.
        /// </summary>
        public string ConnectionId
        {
            get
            {
                return Pipe.ConnectionId.ToString();
            }
        }

        public EvviNo.Hub.Sdk.ClientPlatform.Api.IpcProtocol Protocol
        {
            get
            {
                return EvviNo.Hub.Sdk.ClientPlatform.Api.IpcProtocol.NamedPipe;
            }
        }

        public PipeProtocolHandler(ServerPipe pipe)
        {
            this.Pipe = pipe;
        }

        /// <summary>
        /// The pipe and the event are released before the base disposal runs.
        /// </summary>
        protected override void OnDispose()
        {
            Pipe.Dispose();
            WritePipeConnectedEvent.Dispose();
            base.OnDispose();
        }

        public Task WriteMessage(HubMessage message)
        {
            // The wrapper carries the message Id alongside the full message.
            var messageWrapper = new HubMessageWrapper
            {
                Id = message.Id,
                HubMessageMsg = message
            };

            return Pipe.WriteBytesAsync(messageWrapper.ToByteArray());
        }

        /// <summary>
        /// Never throws: cancellation, a completed empty buffer or any other error is logged and
        /// yields null, so callers must treat null as no response.
        /// </summary>
        public async Task<HubResponse> GetNextResponse(CancellationToken cancellation)
        {
            try
            {
                var response = await ResponseBuffer.ReceiveAsync(cancellation).ConfigureAwait(false);
                // A null item posted to the buffer is logged but still returned.
                if (null == response)
                {
                    Utils.Logger.LogError(
                        "Host | {connectionId} | {currentMethod} | Next response was null.",
                        ConnectionId, Utils.GetCurrentMethod(nameof(GetNextResponse)));
                }
                return response;
            }
            catch (OperationCanceledException operr)
            {
                // Cancellation is logged as a warning rather than an error, and the method still
                // gives null.
                Utils.Logger.LogWarning(
                    "Host | {connectionId} | {currentMethod} | Exception: {exception}",
                    ConnectionId, Utils.GetCurrentMethod(nameof(GetNextResponse)), operr.Message);
                return null;
            }
            catch (Exception ex)
            {
                Utils.Logger.LogError(
                    "Host | {connectionId} | {currentMethod} | Exception: {exception}",
                    ConnectionId, Utils.GetCurrentMethod(nameof(GetNextResponse)), ex.Message);
                return null;
            }
        }
    }
}
