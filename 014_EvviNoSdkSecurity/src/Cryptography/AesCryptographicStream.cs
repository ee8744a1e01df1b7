using Microsoft.Extensions.Logging;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using Buffer = Windows.Storage.Streams.Buffer;

namespace EvviNo.Sdk.Security.Cryptography
{
    /// <summary>Class AesCryptographicStream. This class cannot be inherited.</summary>
    /// <seealso
    ///     cref="T:Windows.Storage.Streams.IRandomAccessStreamWithContentType" />
    public sealed class AesCryptographicStream : IRandomAccessStreamWithContentType
    {
        /// <summary>
        /// AES block length in bytes. All ciphertext offsets, IV lengths and padding amounts are
        /// multiples of or bounded by this value.
        /// </summary>
        private const int SizeOfCipherBlock = 16;

        private readonly IRandomAccessStream stream;

        private IBuffer iv;

        private IBuffer key;

        /// <summary>
        ///     Creates a new AesCryptographicStream on top of an existing stream, specifying
        ///     optional arguments, and removes existing padding from the stream's size.
        /// </summary>
        /// <param name="logger">An object used to log exceptions. Must not be null.</param>
        /// <param name="stream">
        ///     The initial stream (or upstream), which can be another
        ///     AesCryptographicStream.
        /// </param>
        /// <param name="key">
        ///     A valid seed for a Windows.Security.Cryptography.Core.CryptographicKey. This value can be created
        ///     with <see cref="CryptographicBuffer.GenerateRandom(uint)" />.
        /// </param>
        /// <param name="iv">
        ///     A valid initialization vector for AES CBC PKCS#7, which can be created with
        ///     <see cref="CryptographicBuffer.GenerateRandom(uint)" />.
        /// </param>
        public AesCryptographicStream(ILogger logger, IRandomAccessStream stream, byte[]? key, byte[]? iv)
            : this( logger, stream, key?.AsBuffer(), iv?.AsBuffer(), null )
        {
        }

        /// <summary>
        ///     Creates a new AesCryptographicStream on top of an existing stream, specifying
        ///     optional arguments, and removes existing padding from the stream's size.
        /// </summary>
        /// <param name="logger">An object used to log exceptions. Must not be null.</param>
        /// <param name="stream">
        ///     The initial stream (or upstream), which can be another
        ///     AesCryptographicStream.
        /// </param>
        /// <param name="key">
        ///     A valid seed for a Windows.Security.Cryptography.Core.CryptographicKey. This value can be created
        ///     with <see cref="CryptographicBuffer.GenerateRandom(uint)" />.
        /// </param>
        /// <param name="iv">
        ///     A valid initialization vector for AES CBC PKCS#7, which can be created with
        ///     <see cref="CryptographicBuffer.GenerateRandom(uint)" />.
        /// </param>
        /// <param name="contentType">A string representing the content's type.</param>
        public AesCryptographicStream(ILogger logger, IRandomAccessStream stream, byte[]? key, byte[]? iv,
                                      string? contentType )
            : this( logger, stream, key?.AsBuffer(), iv?.AsBuffer(), contentType )
        {
        }

        /// <summary>
        ///     Creates a new AesCryptographicStream on top of an existing stream, specifying
        ///     optional arguments, and removes existing padding from the stream's size.
        /// </summary>
        /// <param name="logger">An object used to log exceptions. Must not be null.</param>
        /// <param name="stream">
        ///     The initial stream (or upstream), which can be another
        ///     AesCryptographicStream.
        /// </param>
        /// <param name="key">
        ///     A valid seed for a Windows.Security.Cryptography.Core.CryptographicKey. This value can be created
        ///     with <see cref="CryptographicBuffer.GenerateRandom(uint)" />.
        /// </param>
        /// <param name="iv">
        ///     A valid initialization vector for AES CBC PKCS#7, which can be created with
        ///     <see cref="CryptographicBuffer.GenerateRandom(uint)" />.
        /// </param>
        /// <param name="contentType">A string representing the content's type.</param>
        public AesCryptographicStream(ILogger logger, IRandomAccessStream stream, IBuffer key, IBuffer? iv,
                                      string? contentType = null )
        {
            // The logger is checked first and by hand because ValidStream and ValidIBuffer log
            // through Logger before they throw.
            if ( logger is null )
            {
                throw new ArgumentNullException( nameof( logger ) );
            }

            Logger = logger;
            ValidStream( stream, nameof( stream ) );
            ValidIBuffer( key, nameof( key ) );
            ValidIBuffer( iv, nameof( iv ) );
            this.stream = stream;
            // Size must be zero before FindActualSize runs. That makes its end-of-stream test
            // always true, so the last block is always stripped.
            Size        = 0UL;
            // Key has to exist before FindActualSize, which decrypts the final block.
            Init( key, iv );
            ContentType = contentType;
            // Reported Size excludes padding. For example, 48 ciphertext bytes whose last block
            // holds 11 data bytes report 43.
            FindActualSize();
        }

        /// <inheritdoc />
        public bool CanRead => stream.CanRead;

        /// <inheritdoc />
        public bool CanWrite => stream.CanWrite;

        /// <inheritdoc />
        public string? ContentType { get; private set; }

        /// <inheritdoc />
        public ulong Position => stream.Position;

        /// <inheritdoc />
        public ulong Size { get; set; }
        private CryptographicKey? Key { get; set; }

        private ILogger Logger { get; set; }

        /// <inheritdoc />
        public IRandomAccessStream CloneStream()
        {
            var clone = stream.CloneStream();
            // The clone reuses the same key and base IV and recomputes its own Size from the
            // cloned upstream.
            return new AesCryptographicStream( Logger, clone, key, iv, ContentType );
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <inheritdoc />
        public IAsyncOperation<bool> FlushAsync()
        {
            try
            {
                return stream.FlushAsync();
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        /// <inheritdoc />
        public IInputStream GetInputStreamAt(ulong position)
        {
            try
            {
                // A clone is returned, so the input stream keeps its own position and disposing it
                // leaves this stream open.
                var clone = CloneStream();
                clone.Seek( position );
                return clone;
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        /// <inheritdoc />
        public IOutputStream GetOutputStreamAt(ulong position)
        {
            try
            {
                Seek( position );
                return this;
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        /// <inheritdoc />
        public IAsyncOperationWithProgress<IBuffer, uint> ReadAsync(IBuffer buffer, uint count,
                                                                    InputStreamOptions options)
        {
            ValidIBuffer( buffer, nameof( buffer ) );
            return AsyncInfo.Run( async (token, progress) =>
            {
                try
                {
                    progress.Report( 0 );
                    token.ThrowIfCancellationRequested();

                    // Reads at or past the logical Size return an empty buffer, even when padding
                    // bytes remain in the upstream.
                    if ( stream.Size == 0 || stream.Position >= Size )
                    {
                        buffer.Length = 0;
                        progress.Report( 100 );
                        return buffer;
                    }

                    // Save current position at time the read is made.
                    var currentPosition = stream.Position;

                    // Determine what block to start decrypting from (filePosition)
                    var startOfBlock = GetStartOfBlock();

                    // Determine meta amounts to read. (extraBytesAtStart + bytesToRead).
                    var inMemoryBuffer = ReadBlockSize( (uint) ( currentPosition - startOfBlock ) + count );

                    progress.Report( 25 );

                    // Seek to start of block which needs to be decrypted.
                    stream.Seek( startOfBlock );
                    // Called while positioned on the block start. It returns the preceding
                    // ciphertext block, or the base IV for block 0, and leaves the position where
                    // it was.
                    var workingIv = await GetIv();

                    // Get block to be decrypted.
                    IBuffer encryptedBlock = new Buffer( inMemoryBuffer );
                    // Reading from the block start keeps the data aligned, so CBC can decrypt it
                    // with the IV of the preceding block.
                    encryptedBlock = await stream.ReadAsync( encryptedBlock, inMemoryBuffer, options );

                    // Decrypt gets whole cipher blocks only. ReadBlockSize rounds the request up
                    // to a multiple of 16.
                    var decryptedBlock = CryptographicEngine.Decrypt( Key, encryptedBlock, workingIv );

                    // Remove the padding when we are reading the end of the file/stream.
                    if ( stream.Position >= stream.Size )
                    {
                        // Padding exists only in the final block, so it is stripped only when this
                        // read reached the end.
                        decryptedBlock = StripPadding( decryptedBlock );
                    }

                    progress.Report( 50 );


                    using var memoryStream = new InMemoryRandomAccessStream();
                    await memoryStream.WriteAsync( decryptedBlock );

                    progress.Report( 75 );

                    // Skip the 0 ->(currentPosition - startOfBlock)
                    // Read from (currentPosition - startOfBlock) -> count.
                    memoryStream.Seek( currentPosition - startOfBlock );
                    // The returned buffer can be shorter than count when the read hits the logical
                    // end.
                    buffer = await memoryStream.ReadAsync( buffer, count, InputStreamOptions.None );
                    // The upstream position ends up after the plaintext bytes delivered, not after
                    // the ciphertext read.
                    stream.Seek( currentPosition + buffer.Length );

                    progress.Report( 100 );
                    return buffer;
                }
                catch ( Exception e )
                {
                    Logger.LogCritical( e, "Exception" );
                    throw;
                }
            } );
        }

        /// <inheritdoc />
        public void Seek(ulong position)
        {
            try
            {
                // Positions are clamped to the logical Size, so the cursor never lands inside the
                // trailing padding.
                if ( position >= Size )
                {
                    position = Size;
                }

                stream.Seek( position );
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        /// <inheritdoc />
        public IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer)
        {
            ValidIBuffer( buffer, nameof( buffer ) );
            return AsyncInfo.Run( async (token, progress) =>
            {
                try
                {
                    progress.Report( 0 );
                    token.ThrowIfCancellationRequested();

                    // Determine what the start of the block is which will be encrypted and exists in the stream
                    // (filePosition)
                    var filePosition = GetStartOfBlock();

                    // Determine meta data for block to encrypt and write to file.
                    var bufferSizeOfBlock = WriteBlockSize( (uint) ( stream.Position - filePosition ) + buffer.Length );
                    // The caller's length is kept because buffer may be replaced by a merged,
                    // longer block below.
                    var originalBufferSize = buffer.Length;
                    // This is the caller's unaligned position. filePosition is the block boundary
                    // at or before it.
                    var intialStreamPosition = stream.Position;

                    progress.Report( 25 );

                    // Old IV of the block following the written one.
                    IBuffer? decryptedBuffer = null;

                    // When writing happens in the middle of an existing file,
                    // keep the IV that the following block was encrypted with.
                    if ( stream.Size > filePosition + bufferSizeOfBlock )
                    {
                        stream.Seek( filePosition + bufferSizeOfBlock );

                        // GetIv reads the last ciphertext block just before the following data and
                        // restores the position, which the next line then resets anyway.
                        var workingIv = await GetIv();

                        decryptedBuffer = workingIv;
                        stream.Seek( intialStreamPosition );
                    }

                    // When existing bytes are overwritten or a write starts mid-block, the old
                    // plaintext of the affected blocks is read so that untouched bytes in those
                    // blocks survive.
                    if ( stream.Size > stream.Position )
                    {
                        // Fetch block from file.
                        IBuffer fromFileBuffer = new Buffer( bufferSizeOfBlock );
                        stream.Seek( filePosition ); // Seek to the beginning of the block to decrypt.
                        // This calls this class's own ReadAsync, so the result is plaintext with
                        // padding already stripped at end of file.
                        fromFileBuffer = await ReadAsync( fromFileBuffer, bufferSizeOfBlock, InputStreamOptions.None );

                        // Merge the existing block with the buffer being written.
                        using var inMemoryStream = new InMemoryRandomAccessStream();
                        await inMemoryStream.WriteAsync( fromFileBuffer );
                        // Move back by x. Since block is a fixed length, we are going to find x.
                        inMemoryStream.Seek( intialStreamPosition - filePosition );
                        await inMemoryStream.WriteAsync( buffer );
                        // Start at 0, go to file size/block size.
                        inMemoryStream.Seek( 0 );

                        buffer = new Buffer( (uint) inMemoryStream.Size );
                        buffer = await inMemoryStream.ReadAsync( buffer, (uint) inMemoryStream.Size,
                                                                 InputStreamOptions.None );
                        stream.Seek( filePosition ); // Revert back to since all is read from stream.
                        // The merged buffer can be longer than the original block span, so the
                        // encrypted length is recomputed.
                        bufferSizeOfBlock = WriteBlockSize( buffer.Length );
                    }


                    // Update file tracking size.
                    if ( Size < Position + buffer.Length )
                    {
                        Size = Position + buffer.Length;
                    }

                    // A write that ends the data is always padded, by a whole block when aligned.
                    var paddedBuffer = PadBuffer( buffer, decryptedBuffer is null ? WriteBlockSize( buffer.Length + 1 ) : bufferSizeOfBlock );

                    // The IV is the ciphertext block before filePosition, or the base IV at the
                    // start of the file.
                    var iv = await GetIv();
                    var encryptedBlock = CryptographicEngine.Encrypt( Key, paddedBuffer, iv );

                    progress.Report( 75 );

                    // Write the encrypted buffer to disk.
                    var offset = await stream.WriteAsync( encryptedBlock );

                    // Re-Encrypt the block with the new Iv. (decryptedBuffer is Old IV)
                    if ( decryptedBuffer is not null )
                    {
                        // The last ciphertext block just written becomes the IV for the data that
                        // follows it.
                        var ivCopy = await CopyBuffer(encryptedBlock, encryptedBlock.Length - SizeOfCipherBlock,
                                                      SizeOfCipherBlock);
                        // Re-encryption starts right after the newly written blocks and runs to
                        // the end of the upstream.
                        await ReEncryptStream( decryptedBuffer, ivCopy, filePosition + bufferSizeOfBlock );
                    }

                    // Returns the file back to the original position.
                    Seek( intialStreamPosition + originalBufferSize );

                    progress.Report( 100 );

                    // Returns the caller's plaintext length, not the ciphertext byte count written
                    // by the upstream.
                    return originalBufferSize;
                }
                catch ( Exception e )
                {
                    Logger.LogCritical( e, "Exception" );
                    throw;
                }
            } );
        }

        /// <summary>
        /// Copies count bytes starting at sourceIndex through a temporary stream. Fewer bytes are
        /// returned if the source is shorter.
        /// </summary>
        private async Task<IBuffer> CopyBuffer(IBuffer source, uint sourceIndex, uint count)
        {
            try
            {
                using var memoryStream = new InMemoryRandomAccessStream();
                await memoryStream.WriteAsync( source );
                memoryStream.Seek( sourceIndex );
                IBuffer buffer = new Buffer( count );
                buffer = await memoryStream.ReadAsync( buffer, count, InputStreamOptions.None );
                return buffer;
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private void Dispose(bool disposing)
        {
            if ( disposing )
            {
                stream.Dispose();
            }
        }

        private void FindActualSize()
        {
            try
            {
                if ( stream.Size == 0 )
                {
                    Size = 0;
                }
                else
                {
                    // Subtract meta and find size we should mimic to the outside world.
                    ulong position = stream.Position;
                    // Only the final cipher block carries padding, so only the last 16 bytes are
                    // decrypted.
                    stream.Seek( stream.Size - SizeOfCipherBlock );

                    IBuffer cipherTextBuffer = new Buffer( SizeOfCipherBlock );
                    // The IV comes from the ciphertext block before the last one, or the base IV
                    // when the stream is a single block. This blocks synchronously on the async
                    // call.
                    var ivBuf = Task.Run( () => GetIv() )
                       .Result;

                    cipherTextBuffer = stream
                                      .ReadAsync( cipherTextBuffer, cipherTextBuffer.Capacity, InputStreamOptions.None )
                                      .AsTask()
                                      .Result;

                    var plainTextBuffer = CryptographicEngine.Decrypt( Key, cipherTextBuffer, ivBuf );

                    if ( stream.Position >= Size || stream.Position >= stream.Size )
                    {
                        plainTextBuffer = StripPadding( plainTextBuffer );
                    }

                    // Size is the upstream length minus the padding stripped from the last block.
                    // Unpadded data gives Size equal to stream.Size.
                    Size = stream.Size - ( SizeOfCipherBlock - plainTextBuffer?.Length ?? 0 );

                    stream.Seek( position );
                }
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private async Task<IBuffer> GetIv()
        {
            try
            {
                // Block 0 is chained from the base IV, and every later block from the ciphertext
                // block that precedes it.
                if ( stream.Position < SizeOfCipherBlock )
                {
                    return iv;
                }

                // Stepping back 16 and reading 16 returns the stream to its starting position.
                stream.Seek( stream.Position - SizeOfCipherBlock );

                IBuffer currentIvBuffer = new Buffer( SizeOfCipherBlock );
                currentIvBuffer = await stream.ReadAsync( currentIvBuffer, SizeOfCipherBlock, InputStreamOptions.None );

                return currentIvBuffer;
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }


        private ulong GetStartOfBlock()
        {
            try
            {
                // Rounds the position down to a block boundary. For example, 37 gives 32 and 48
                // stays 48.
                return (ulong)( Math.Floor((double)stream.Position / SizeOfCipherBlock ) * SizeOfCipherBlock );
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private void Init(IBuffer key, IBuffer iv)
        {
            try
            {
                this.iv  = iv;
                this.key = key;

                // AES-CBC without automatic padding. Padding is added and removed by PadBuffer and
                // StripPadding.
                var algorithm = SymmetricKeyAlgorithmProvider.OpenAlgorithm( SymmetricAlgorithmNames.AesCbc );

                Key = algorithm.CreateSymmetricKey( key );
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private IBuffer PadBuffer(IBuffer buffer, uint sizeOfBlock)
        {
            try
            {
                // The number of pad bytes needed to reach sizeOfBlock. For example, 11 bytes in
                // 16 gives 5, 32 bytes in 48 gives 16 and 32 bytes in 32 gives 0.
                var valueToAdd = sizeOfBlock - buffer.Length;
                // sizeOfBlock must be at least buffer.Length, or Array.Copy throws.
                var data = new byte[sizeOfBlock];
                Array.Copy( buffer.ToArray(), data, buffer.Length );
                var convertedToAdd = Convert.ToByte( valueToAdd );

                var i = sizeOfBlock;
                // Fills the last valueToAdd bytes with that value. When valueToAdd is 0, nothing
                // is written.
                while ( sizeOfBlock - valueToAdd < i )
                {
                    data[--i] = convertedToAdd;
                }

                return data.AsBuffer();
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private uint ReadBlockSize(uint count)
        {
            try
            {
                var writeLength = WriteBlockSize( count );
                // If the requested span passes the logical end, all remaining ciphertext is read,
                // rounded up to whole blocks, so the padded final block is decrypted in full.
                return writeLength + stream.Position > Size && stream.Size != 0
                           ? (uint) ( Math.Ceiling( ( stream.Size - stream.Position ) / (double)SizeOfCipherBlock ) *
                                      SizeOfCipherBlock )
                           : writeLength;
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private async Task ReEncryptStream(IBuffer oldIV, IBuffer newIV, ulong position)
        {
            try
            {
                // 2048 is a multiple of 16, so every full chunk holds whole cipher blocks and
                // chaining carries from one chunk to the next.
                uint chunk = 2048;
                IBuffer? buffer = new Buffer( chunk );
                ulong  writePosition = 0;
                stream.Seek( position );
                while ( stream.Position < stream.Size )
                {
                    // Reads in 2048 byte chunks.
                    // Modifies the stream at writePosition.
                    // Writes another chunk.
                    // Continue till done.
                    writePosition = stream.Position;
                    buffer = await stream.ReadAsync(buffer, chunk, InputStreamOptions.None);
                    // The last ciphertext block of the old chunk is kept as the old IV for the
                    // next chunk.
                    var fromPaddingBuffer = await CopyBuffer(buffer, buffer.Length - SizeOfCipherBlock, SizeOfCipherBlock);

                    // Decrypt and find true size/length.
                    var decryptedBuffer = CryptographicEngine.Decrypt(Key, buffer, oldIV);
                    // Only the final chunk can end in padding. For other chunks, the stripped
                    // length is rounded back up by PadBuffer, so the chunk length is unchanged.
                    var strippedDecryptedBuffer = StripPadding(decryptedBuffer);
                    var reEncrypt = PadBuffer(strippedDecryptedBuffer, WriteBlockSize(decryptedBuffer.Length));

                    // Re-encrypt chunk.
                    reEncrypt = CryptographicEngine.Encrypt(Key, reEncrypt, newIV);

                    // The last block of the new ciphertext chains the next re-encrypted chunk.
                    var toPaddingBuffer = await CopyBuffer(reEncrypt, reEncrypt.Length - SizeOfCipherBlock, SizeOfCipherBlock);

                    stream.Seek(writePosition);
                    await stream.WriteAsync(reEncrypt);
                    oldIV = fromPaddingBuffer;
                    newIV = toPaddingBuffer;
                }

                // Re-encryption can rewrite the last block, so the logical Size is recomputed.
                FindActualSize();
                buffer = null;
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private IBuffer StripPadding(IBuffer decryptedBuffer)
        {
            try
            {
                var data     = decryptedBuffer.ToArray();
                var lastByte = data[data.Length - 1];

                // Padding is recognised only when the last byte is at most 16 and either equals 1
                // or matches the byte before it. Otherwise the data is returned whole.
                if ( lastByte <= SizeOfCipherBlock )
                {
                    if ( lastByte == 1 || lastByte == data[data.Length - 2] )
                    {
                        // Every one of the last lastByte bytes must equal lastByte, or an
                        // InvalidOperationException is thrown.
                        for ( var i = data.Length - 1; i >= data.Length - lastByte; i-- )
                        {
                            if ( lastByte != data[i] )
                            {
                                throw new InvalidOperationException(
                                    "AesCryptoStream.StripPadding caused an exception because padding was inaccurate." );
                            }
                        }

                        var realData = new byte[data.Length - lastByte];
                        Array.Copy( data, realData, realData.Length );

                        return CryptographicBuffer.CreateFromByteArray( realData );
                    }
                }

                return CryptographicBuffer.CreateFromByteArray( data );
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }

        private void ValidIBuffer(IBuffer? buffer, string parameter)
        {
            if ( buffer is null )
            {
                var exc = new ArgumentNullException( parameter );
                Logger.LogCritical( exc, "Exception" );
                throw exc;
            }
        }

        private void ValidStream(IRandomAccessStream? stream, string parameter)
        {
            if ( stream is null )
            {
                var exc = new ArgumentNullException( parameter );
                Logger.LogCritical( exc, "Exception" );
                throw exc;
            }
        }

        private uint WriteBlockSize(uint count)
        {
            try
            {
                // Rounds up to whole cipher blocks. For example, 20 gives 32, 16 stays 16, and 0
                // gives 0.
                return (uint) ( Math.Ceiling( count / (double)SizeOfCipherBlock ) * SizeOfCipherBlock );
            }
            catch ( Exception e )
            {
                Logger.LogCritical( e, "Exception" );
                throw;
            }
        }
    }
}
