using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.Pipes
{
    /// <summary>
    /// One JSON message per Read/Write on a pipe stream, as the Hub app's side of the pipe sends
    /// it: the JSON text as ASCII bytes with no length prefix. A message ends where its JSON value
    /// closes, or where the other end closes the pipe.
    /// With <see cref="UserProtectedData"/> the text is protected for the current user and sent as
    /// one JSON string holding the protected bytes in base64.
    /// </summary>
    public class StreamString : IStreamString
    {
        private const int BufferSize = 65536;

        private readonly Stream stream;

        private readonly IProtectedDataWrapper protectedDataWrapper;

        public StreamString(Stream stream, IProtectedDataWrapper protectedDataWrapper)
        {
            this.stream = stream;
            this.protectedDataWrapper = protectedDataWrapper;
        }

        public bool UserProtectedData { get; set; }

        public bool IsDisposed { get; private set; }

        public string Read()
        {
            var message = new MemoryStream();
            var end = new JsonEnd();
            var buffer = new byte[BufferSize];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                message.Write(buffer, 0, read);
                if (end.Reached(buffer, read))
                {
                    break;
                }
            }

            return Decode(message.ToArray());
        }

        public async Task<string> ReadAsync()
        {
            var message = new MemoryStream();
            var end = new JsonEnd();
            var buffer = new byte[BufferSize];
            int read;
            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
            {
                message.Write(buffer, 0, read);
                if (end.Reached(buffer, read))
                {
                    break;
                }
            }

            return Decode(message.ToArray());
        }

        public void Write(object request)
        {
            var buffer = Encode(request);
            stream.Write(buffer, 0, buffer.Length);
            stream.Flush();
        }

        public async Task WriteAsync(object request)
        {
            var buffer = Encode(request);
            await stream.WriteAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
            await stream.FlushAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            stream?.Dispose();
        }

        private byte[] Encode(object request)
        {
            var text = ObjectSerialization.SerializeObject(request);
            if (UserProtectedData)
            {
                var protectedBytes = protectedDataWrapper.Protect(Encoding.ASCII.GetBytes(text));
                text = JsonConvert.SerializeObject(Convert.ToBase64String(protectedBytes));
            }

            return Encoding.ASCII.GetBytes(text);
        }

        private string Decode(byte[] message)
        {
            var text = Encoding.UTF8.GetString(message);
            if (UserProtectedData && text.Length > 0)
            {
                var protectedBytes = Convert.FromBase64String(JsonConvert.DeserializeObject<string>(text));
                text = Encoding.ASCII.GetString(protectedDataWrapper.Unprotect(protectedBytes));
            }

            return text;
        }

        /// <summary>
        /// Follows the bytes of one JSON value and tells when its top level closes. A bare number,
        /// true, false or null has no closing mark, so it ends with the read that brought it.
        /// </summary>
        private sealed class JsonEnd
        {
            private int depth;
            private bool inString;
            private bool escaped;
            private bool started;

            public bool Reached(byte[] buffer, int count)
            {
                for (var i = 0; i < count; i++)
                {
                    var c = (char)buffer[i];
                    if (inString)
                    {
                        if (escaped)
                        {
                            escaped = false;
                        }
                        else if (c == '\\')
                        {
                            escaped = true;
                        }
                        else if (c == '"')
                        {
                            inString = false;
                            if (depth == 0)
                            {
                                return true;
                            }
                        }

                        continue;
                    }

                    switch (c)
                    {
                        case '"':
                            inString = true;
                            started = true;
                            break;
                        case '{':
                        case '[':
                            depth++;
                            started = true;
                            break;
                        case '}':
                        case ']':
                            if (--depth == 0)
                            {
                                return true;
                            }

                            break;
                        default:
                            if (!started && !char.IsWhiteSpace(c))
                            {
                                return true;
                            }

                            break;
                    }
                }

                return false;
            }
        }
    }
}
