/*
 * Adapts one accepted named pipe to the host's per-client protocol interface. WriteMessage writes
 * a message to the pipe; GetNextResponse reads frames on a thread-pool thread, decodes them as
 * UTF-8 JSON responses and returns the next one that carries an Id, which HubHost then matches to
 * a waiting request. A null result means the pipe ended, the read failed or a token was cancelled,
 * and the host treats it as a disconnect.
 */
using System.IO.Pipes;
using System.Text;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.StreamExtensions;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils;
using static EvviNo.Hub.Sdk.ClientPlatform.Api.Helpers;
using static EvviNo.Hub.Sdk.ClientPlatform.Host.HostSettings;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

public partial class PipeHost
{
    private partial class PipeConnection
    {
        private partial class PipeClientHandler : IProtocolHandler
        {
            /// <summary>
            /// Each returned response is also added here; Dispose releases the collection.
            /// </summary>
            private readonly BlockingCollection<HubResponse?> _blockingResponseBuffer = new();
            private readonly PipeConnection _connection;
            private readonly ClientRecord _client;
            /// <summary>
            /// Shared with the owning connection, which closes and disposes it.
            /// </summary>
            private readonly NamedPipeServerStream? _pipe;

            public PipeClientHandler(PipeConnection connection, ClientRecord client, NamedPipeServerStream pipe)
            {
                _connection = connection;
                _client = client;
                _pipe = pipe;
            }

            private string Id => _connection.Id;

            private ILogger Logger => _connection.Logger;

            #region IProtocolHandler Members

            public async Task WriteMessage(HubMessage message)
            {
                await WriteStreamAsync(_pipe, message).ConfigureAwait(false);
            }

            /// <summary>
            /// The frame read blocks, so it runs on the thread pool; the token passed to Task.Run
            /// also keeps it from starting when already cancelled.
            /// </summary>
            public Task<HubResponse?> GetNextResponse(CancellationToken cancellationToken)
            {
                return Task.Run(() => GetNextResponseFromBuffer(cancellationToken), cancellationToken);
            }


            public void Dispose()
            {
                _blockingResponseBuffer.Dispose();
            }

            #endregion

            /// <summary>
            /// Reads one frame at a time while neither token is cancelled and a pipe exists. A null
            /// or empty frame returns null. A frame without an Id is logged and skipped and the
            /// next one is read; a frame with an Id is returned. Any exception ends the loop and
            /// returns null.
            /// </summary>
            private HubResponse? GetNextResponseFromBuffer(CancellationToken cancellationToken)
            {
                Logger.LogDebug(
                    "Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Waiting for next response from client.",
                    Id, _client.Id,
                    _client.Location, GetCurrentMethod());
                
                // While cancellation is NOT requested: always look for the next client response, 
                while (!cancellationToken.IsCancellationRequested && _pipe != null &&
                       !_client.Cancellation.IsCancellationRequested)
                {
                    try
                    {
                        // Look for a new response and wait
                        var frame = _pipe.ReadFrameAsync(cancellationToken).GetAwaiter().GetResult();
                        var buffer = frame;
                        if (buffer == null || buffer.Length <= 0)
                        {
                            Logger.LogWarning(
                                "Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Reader returned null/empty response",
                                Id,
                                _client.Id, _client.Location, GetCurrentMethod());

                            return null;
                        }

                        // Handle contents
                        var responseText = Encoding.UTF8.GetString(buffer);

                        // A frame that parses to null takes the skip path as well.
                        var responseMessage = responseText.FromJsonString<HubResponse>();

                        Logger.LogDebug("Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Response available to be sent, responseText: {responseText}",
                            Id,
                            _client.Id,
                            _client.Location, GetCurrentMethod(), responseText);
                            
                        /**
                         * Clients can send messages without a response being expected
                         * (like $log messages that are configured to get trace logs for successfully handled messages).
                         *
                         * Blocking collection always adds to the responses list. But we don't need/want that behavior for these cases.
                         *
                         * If the host requires a response it will always set a non-null Id. If the Id isn't set, skip adding it to the blocking collection.
                         */
                        if (responseMessage != null && !string.IsNullOrEmpty(responseMessage.Id))
                        {
                            Logger.LogDebug("Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Blocking collection: TryAdd called to add response for: {responseId}",
                                Id,
                                _client.Id,
                                _client.Location, GetCurrentMethod(), responseMessage.Id);

                            // The collection has no bound, so the add completes at once; -1 means
                            // no timeout.
                            _blockingResponseBuffer.TryAdd(responseMessage, -1, cancellationToken);

                            Logger.LogDebug("Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Blocking collection: TryAdd done for: {responseId}",
                                Id,
                                _client.Id,
                                _client.Location, GetCurrentMethod(), responseMessage.Id);

                            // Only return messages that have an ID.
                            // If we have no message ID, do not break out of the loop, keep waiting for a new message because this received message was some housekeeping message.
                            Logger.LogDebug(
                                $"Host | {Id} | {_client.Id} | {_client.Location} | {GetCurrentMethod()} | Returning response for message id: {responseMessage.Id}");
                            return responseMessage;
                        }
                        
                        Logger.LogDebug(
                            $"Host | {Id} | {_client.Id} | {_client.Location} | {GetCurrentMethod()} | Did not return a response because message id was null or empty.");
                    }
                    catch (TaskCanceledException e)
                    {
                        // A cancelled read ends the loop like any other error, returning null.
                        Logger.LogWarning(e,
                            "Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Exception",
                            Id,
                            _client.Id,
                            _client.Location, GetCurrentMethod());
                        break;
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e,
                            "Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Exception",
                            Id,
                            _client.Id,
                            _client.Location, GetCurrentMethod());
                        break;
                    }
                }

                Logger.LogWarning(
                    "Host | {pipeConnectionId} | {clientId} | {clientLocation} | {currentMethod} | Client removed or cancelled.",
                    Id,
                    _client.Id,
                    _client.Location, GetCurrentMethod());

                return null;
            }
        }
    }
}
