/*
 * Passes an encoded command string from one process to another over a one-shot named pipe. A
 * caller gets a fresh name from CreatePipeName. WriteEncodedCommandAsync then creates an outbound
 * server pipe whose access list grants full control to LocalSystem and read rights to one given
 * SID, completes pipeReady, waits for a single client and writes the string as UTF-8.
 * ReadEncodedCommandAsync is the client side: it connects within 30 seconds and reads until the
 * server closes the pipe, so the read finishes only once the writer disposes its stream.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace VELVEREN.ProtectionAgent.PowershellExecutor
{
    public static class NamedPipeScriptTransport
    {
        public static string CreatePipeName()
        {
            // Format N gives 32 hex digits without dashes, so each name is "pse_" followed by 32
            // characters, and a new GUID per call keeps concurrent pipes apart.
            return string.Format("{0}{1:N}", "pse_", Guid.NewGuid());
        }

        /// <param name="pipeReady">The task is completed once <see cref="NamedPipeServerStream"/> has been created.</param>
        public static async Task WriteEncodedCommandAsync(string pipeName, string userSid, string encodedCommand,
            TaskCompletionSource<bool> pipeReady, CancellationToken cancellationToken, ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (pipeReady == null)
            {
                throw new ArgumentNullException(nameof(pipeReady));
            }

            // If this throws on a bad name or SID, pipeReady is left uncompleted and the error
            // surfaces only through the returned task.
            using (var pipeServer = CreatePipeWithSecurity(pipeName, userSid))
            {
                logger.LogInformation("[ADMIN STDIN] Pipe server created, waiting for client connection");
                // Completed only after the server exists, so a client started in response can
                // connect; TrySetResult does nothing if the source is already completed.
                pipeReady.TrySetResult(true);
                // Cancellation throws here, and the using block still disposes the pipe.
                await pipeServer.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
                // With leaveOpen false, disposing the writer also closes the pipe, which ends the
                // stream and lets the reader's ReadToEndAsync return.
                using (var writer = new StreamWriter(pipeServer, Encoding.UTF8, 4096, leaveOpen: false))
                {
                    await writer.WriteAsync(encodedCommand).ConfigureAwait(false);
                    await writer.FlushAsync().ConfigureAwait(false);
                    logger.LogInformation("[ADMIN STDIN] Encoded command written to pipe successfully");
                }
            }
        }

        public static async Task<string> ReadEncodedCommandAsync(string pipeName, ILogger logger)
        {
            if (string.IsNullOrWhiteSpace(pipeName))
            {
                throw new ArgumentException(@"Pipe name cannot be null or whitespace.", nameof(pipeName));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            using (var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.In))
            {
                // The 30000 ms token bounds only the connect; ReadToEndAsync below takes no token
                // and waits until the server closes its end.
                using (var connectCts = new CancellationTokenSource(30000))
                {
                    await pipeClient.ConnectAsync(connectCts.Token).ConfigureAwait(false);

                    logger.LogInformation("[PIPE READ] Connected to named pipe");

                    // Encoding.UTF8 matches the writer, and the reader detects and strips the byte
                    // order mark the writer emits at the start of the non-seekable pipe.
                    using (var reader = new StreamReader(pipeClient, Encoding.UTF8))
                    {
                        var payload = await reader.ReadToEndAsync().ConfigureAwait(false);
                        logger.LogInformation("[PIPE READ] Received payload from named pipe");

                        return payload;
                    }
                }
            }
        }

        private static NamedPipeServerStream CreatePipeWithSecurity(string pipeName, string userSid)
        {
           //the pipeName here acts as a unique identifier.
            if (string.IsNullOrWhiteSpace(pipeName))
            {
                throw new ArgumentException(@"Pipe name cannot be null or whitespace.", nameof(pipeName));
            }

            if (string.IsNullOrWhiteSpace(userSid))
            {
                throw new ArgumentException(message: @"User SID cannot be null or whitespace.", paramName: nameof(userSid));
            }

            var pipeSecurity = new PipeSecurity();
            pipeSecurity.AddAccessRule(new PipeAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                PipeAccessRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow));

            SecurityIdentifier userAccount;
            try
            {
                // Parses the string form of a SID; malformed input throws ArgumentException,
                // rethrown below with the offending value and the original as inner exception.
                userAccount = new SecurityIdentifier(userSid);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException(
                    message: @"User SID '" + userSid + "' is not a valid security identifier.",
                    paramName: nameof(userSid),
                    innerException: ex);
            }

            // The user gets read rights only, matching the client's PipeDirection.In, so that
            // account can receive the command but not write into the pipe.
            pipeSecurity.AddAccessRule(new PipeAccessRule(
                userAccount,
                PipeAccessRights.ReadData | PipeAccessRights.ReadAttributes |
                PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.ReadPermissions |
                PipeAccessRights.Synchronize,
                System.Security.AccessControl.AccessControlType.Allow));

            // Out makes this end write-only, and one instance means another server with the same
            // name cannot be created while this one is open.
            return new NamedPipeServerStream(
                pipeName: pipeName,
                direction: PipeDirection.Out,
                maxNumberOfServerInstances: 1,
                transmissionMode: PipeTransmissionMode.Byte,
                options: PipeOptions.Asynchronous,
                inBufferSize: 0,
                outBufferSize: 0,
                pipeSecurity: pipeSecurity);
        }
    }
}
