/*
 * Exchanges framed ASCII messages over a wrapped stream. A write serializes an object to JSON,
 * encodes it as ASCII, frames it through the injected framer and flushes. A read fills a 64 KiB
 * buffer, deframes it and decodes it as ASCII. ReadAsync races the stream read against a
 * two-minute delay. On timeout it keeps the unfinished read and its buffer in fields, so the next
 * ReadAsync awaits that same read instead of starting another. Disposing disposes the wrapped
 * stream, guarded by a flag.
 */
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.AdvancedRemoteManagement;

/// <inheritdoc/>
public class StreamStringAssist : IStreamString
{
    /// <summary>
    /// Milliseconds ReadAsync waits for data on each call: 120000 ms is two minutes.
    /// </summary>
    private const int READ_TIMEOUT = 120000;

    private readonly Stream stream;

    private readonly IFramer framer;

    private readonly ILogger logger;

    private bool disposed;

    /// <summary>
    /// Read left unfinished by a timed-out ReadAsync; the next ReadAsync takes it and clears this
    /// field.
    /// </summary>
    private Task<int> pendingRead;

    /// <summary>
    /// Buffer that pendingRead is filling, kept with it so the late data is deframed from the same
    /// array.
    /// </summary>
    private byte[] pendingBuffer;

    public StreamStringAssist(Stream stream, IFramer framer, ILogger<StreamStringAssist> logger)
    {
        this.stream = stream;
        this.framer = framer;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public bool IsDisposed => disposed;

    /// <inheritdoc/>
    public bool UserProtectedData
    {
        // Always reports false; the setter discards whatever is assigned.
        get => false;
        set => _ = value;
    }

    /// <inheritdoc/>
    public string Read()
    {
        if (stream.CanRead)
        {
            var inbuffer = new byte[65536];
            stream.Read(inbuffer, 0, inbuffer.Length);

            var deframedBuffer = framer.DeframeIt(inbuffer);

            return Encoding.ASCII.GetString(deframedBuffer);
        }

        // A stream that cannot be read yields an empty string rather than an exception.
        return string.Empty;
    }

    /// <inheritdoc/>
    public async Task<string> ReadAsync()
    {
        if (stream.CanRead)
        {
            // A timed-out read's buffer is reused, so data arriving for it is decoded from the
            // array it was written into.
            byte[] inbuffer = pendingBuffer ?? new byte[65536];
            // A new delay starts on every call, so a resumed pending read gets a fresh two-minute
            // window.
            Task timer = Task.Delay(READ_TIMEOUT);
            Task<int> read_task = pendingRead ?? stream.ReadAsync(inbuffer, 0, inbuffer.Length);
            (pendingRead, pendingBuffer) = (null, null);
            if (await Task.WhenAny(read_task, timer).ConfigureAwait(false) == read_task)
            {
                byte[] deframedBuffer = framer.DeframeIt(inbuffer);
                return Encoding.ASCII.GetString(deframedBuffer);
            }
            else
            {
                // The read stays pending, and the next call waits on it, so a late reply is not lost.
                (pendingRead, pendingBuffer) = (read_task, inbuffer);
                logger.LogError($"Timeout occured while reading from stream");
            }
        }

        // Reached on timeout or when the stream cannot be read; the caller gets an empty string in
        // both cases.
        return string.Empty;
    }

    /// <inheritdoc/>
    public void Write(object request)
    {
        if (stream.CanWrite)
        {
            string jsonRequest = JsonConvert.SerializeObject(request);

            byte[] buffer = Encoding.ASCII.GetBytes(jsonRequest);

            byte[] framedBuffer = framer.FrameIt(buffer);

            stream.Write(framedBuffer, 0, framedBuffer.Length);
            // Flushing after each message pushes the framed bytes out before Write returns.
            stream.Flush();
        }
    }

    /// <inheritdoc/>
    public async Task WriteAsync(object request)
    {
        if (stream.CanWrite)
        {
            string jsonRequest = ObjectSerialization.SerializeObject(request);

            byte[] buffer = Encoding.ASCII.GetBytes(jsonRequest);

            byte[] framedBuffer = framer.FrameIt(buffer);

            await stream.WriteAsync(framedBuffer, 0, framedBuffer.Length).ConfigureAwait(false);
            await stream.FlushAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        Dispose(true);

        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        // The flag is set before the stream is touched, so a repeated Dispose returns early.
        disposed = true;

        if (disposing)
        {
            // The stream is disposed only on the Dispose() path, not when disposing is false.
            stream?.Dispose();
        }

    }
}
