using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes
{
    /// <summary>
    /// One end of a named pipe carrying whole messages: each message travels as its length (4 bytes,
    /// little endian) followed by its bytes, so it arrives whole whether the pipe runs in byte or message
    /// mode. Received messages are raised as <see cref="DataReceived"/>.
    /// </summary>
    public abstract class BasicPipe : IDisposable
    {
        private readonly SemaphoreSlim writeSync = new SemaphoreSlim(1, 1);
        private int closed;

        protected BasicPipe()
        {
            InitialConnectionId = ObjectId.GenerateNewId().ToString();
            ConnectionId = InitialConnectionId;
        }

        /// <summary>
        /// Raised for each message received.
        /// </summary>
        public event EventHandler<PipeEventArgs> DataReceived;

        /// <summary>
        /// Raised once when the other end has connected.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Raised once when the pipe closes, from either end.
        /// </summary>
        public event EventHandler PipeClosed;

        /// <summary>
        /// Id of the connection; starts as <see cref="InitialConnectionId"/>.
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        /// Id the pipe was created with.
        /// </summary>
        public string InitialConnectionId { get; }

        /// <summary>
        /// How far the other end is trusted.
        /// </summary>
        public AuthenticationStatus Status { get; set; }

        /// <summary>
        /// True from <see cref="AuthenticationStatus.AuthenticatedClient"/> upward.
        /// </summary>
        public bool IsAuthenticated => Status >= AuthenticationStatus.AuthenticatedClient;

        /// <summary>
        /// Whether the connection has been accepted for messages.
        /// </summary>
        public bool Authorized { get; set; }

        /// <summary>
        /// Cancelled when the pipe closes.
        /// </summary>
        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

        /// <summary>
        /// The pipe stream.
        /// </summary>
        public PipeStream Pipe { get; protected set; }

        /// <summary>
        /// Check the executable at the other end against the expected one: its folder must be the given
        /// path, its file name the given name (when one is given) and its signer's public key the given key
        /// (when one is given). A match authenticates the client, a mismatch denies it.
        /// </summary>
        public void ValidateAssembly(string exePath, string name, string path, string publicKey, string logMethodName)
        {
            var matches = !string.IsNullOrEmpty(exePath)
                && string.Equals(TrimFolder(Path.GetDirectoryName(exePath)), TrimFolder(Environment.ExpandEnvironmentVariables(path ?? string.Empty)), StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(name) || string.Equals(Path.GetFileName(exePath), name, StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(publicKey) || string.Equals(GetSignerPublicKey(exePath), publicKey, StringComparison.OrdinalIgnoreCase));

            Status = matches ? AuthenticationStatus.AuthenticatedClient : AuthenticationStatus.AccessDenied;
            if (!matches)
                Utils.Logger?.LogWarning("{logMethodName} | Client executable not allowed: {clientExePath}", logMethodName, exePath);
        }

        /// <summary>
        /// Write one message.
        /// </summary>
        public async Task WriteBytesAsync(byte[] bytes)
        {
            var frame = new byte[bytes.Length + 4];
            BitConverter.GetBytes(bytes.Length).CopyTo(frame, 0);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(frame, 0, 4);
            bytes.CopyTo(frame, 4);

            await writeSync.WaitAsync(Cancellation.Token).ConfigureAwait(false);
            try
            {
                await Pipe.WriteAsync(frame, 0, frame.Length, Cancellation.Token).ConfigureAwait(false);
                await Pipe.FlushAsync(Cancellation.Token).ConfigureAwait(false);
            }
            finally
            {
                writeSync.Release();
            }
        }

        /// <summary>
        /// Close the pipe: cancel its work, raise <see cref="PipeClosed"/> once, and with dispose also free
        /// the stream at once.
        /// </summary>
        public void Close(bool dispose = false)
        {
            if (Interlocked.Exchange(ref closed, 1) == 0)
            {
                Cancellation.Cancel();
                PipeClosed?.Invoke(this, EventArgs.Empty);
            }

            if (dispose)
                Pipe?.Dispose();
        }

        /// <summary>
        /// <see cref="Close"/> off the calling thread.
        /// </summary>
        public Task CloseAsync(bool dispose = false) => Task.Run(() => Close(dispose));

        public void Dispose()
        {
            Close(true);
        }

        /// <summary>
        /// Raise <see cref="Connected"/>.
        /// </summary>
        protected void OnConnected() => Connected?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raise <see cref="DataReceived"/> for each message until the other end closes or the pipe is
        /// cancelled, then close the pipe.
        /// </summary>
        protected async Task ReadMessagesAsync()
        {
            try
            {
                byte[] message;
                while (!Cancellation.IsCancellationRequested && (message = await ReadMessageAsync().ConfigureAwait(false)) != null)
                    DataReceived?.Invoke(this, new PipeEventArgs(message));
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException || ex is IOException)
            {
                Utils.Logger?.LogDebug("Pipe | {connectionId} | {currentMethod} | Pipe ended: {reason}", ConnectionId, Utils.GetCurrentMethod(), ex.Message);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// The next message, or null when the other end has closed.
        /// </summary>
        private async Task<byte[]> ReadMessageAsync()
        {
            var header = await ReadExactlyAsync(4).ConfigureAwait(false);
            if (header == null)
                return null;
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(header);
            var length = BitConverter.ToInt32(header, 0);
            if (length < 0)
                throw new IOException($"Invalid message length {length}.");
            return length == 0 ? Array.Empty<byte>() : await ReadExactlyAsync(length).ConfigureAwait(false);
        }

        private async Task<byte[]> ReadExactlyAsync(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var got = await Pipe.ReadAsync(buffer, read, count - read, Cancellation.Token).ConfigureAwait(false);
                if (got == 0)
                    return null;
                read += got;
            }

            return buffer;
        }

        private static string TrimFolder(string folder) =>
            (folder ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        private static string GetSignerPublicKey(string exePath)
        {
            try
            {
                return System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(exePath).GetPublicKeyString();
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogWarning(ex, "{currentMethod} | No signature on {clientExePath}", Utils.GetCurrentMethod(), exePath);
                return null;
            }
        }
    }
}
