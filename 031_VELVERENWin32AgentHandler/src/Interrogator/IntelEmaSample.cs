/*
 * Runs the Intel EMA configuration tool to write a JSON file into a fixed data folder, then reads
 * that file back and returns its text as a headered sample. PrepareSamplesAsync calls
 * ExecuteAndGenerateFileAsync first, and that method returns true only when the tool's install
 * directory exists and the process reports exit code 0. The JSON file is read only after that
 * success, so a missing tool, a failed run or any exception leaves the returned message holding an
 * empty byte array rather than throwing to the caller.
 */
using System.Diagnostics;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Class which prepare sample for Intel EMA.
    /// </summary>
    public class IntelEmaSample : IIntelEmaSample
    {
        /// <summary>
        /// Installation is judged by this directory existing, not by the executable file being
        /// present under it.
        /// </summary>
        private const string DefaultLocationOfEMA = @"C:\Program Files (x86)\Intel\EMAConfigTool\";
        private const string ExecutableName = @"EMAConfigTool.exe";
        private const string ExecutablePath = @"C:\Program Files (x86)\Intel\EMAConfigTool\EMAConfigTool.exe";
        /// <summary>
        /// The tool gets this name without an extension through --filename, while the read-back
        /// uses EmaConfigFileName, so the two names have to stay in step with what the tool
        /// actually writes.
        /// </summary>
        private const string EmaConfigFile = "EmaConfigFile";
        private const string EmaConfigFileName = "EmaConfigFile.json";
        /// <summary>
        /// The trailing backslash is required because the file name is appended by plain string
        /// concatenation when the file is read back.
        /// </summary>
        private const string Destination = @"C:\ProgramData\Lanvaren\";
        /// <summary>
        /// Used when the process wrapper returns no result, so a missing result can never compare
        /// equal to the success code 0.
        /// </summary>
        private const int DefaultExitCode = int.MinValue;

        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IProcessWrapper processWrapper;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntelEmaSample"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">file system wrapper</param>
        /// <param name="processWrapper">process wrapper</param>
        /// <param name="logger">logger object</param>
        public IntelEmaSample(IFileSystemWrapper fileSystemWrapper, IProcessWrapper processWrapper, ILogger<IntelEmaSample> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.processWrapper = processWrapper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public object SampleObject { get; set; }

        /// <inheritdoc/>
        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            // Starting with an empty array means every failure path below returns an empty sample
            // without needing extra handling.
            var sampleMessage = new SampleMessageEntity
            {
                SampleMessage = Array.Empty<byte>()
            };

            try
            {
                var isExecSuccessful = await ExecuteAndGenerateFileAsync().ConfigureAwait(false);
                if (isExecSuccessful)
                {
                    var text = fileSystemWrapper.ReadAllText(Destination + EmaConfigFileName);

                    // Convert string to MemoryStream
                    using var memoryStream = new MemoryStream();
                    // BinaryWriter.Write(string) emits a 7-bit-encoded length prefix before the
                    // UTF-8 bytes, so the sample carries that prefix as well. For example, 200
                    // bytes of text gets a 2-byte prefix, because 200 is larger than 127.
                    using var binaryWriter = new BinaryWriter(memoryStream);
                    binaryWriter.Write(text);
                    var sampleBytes = memoryStream.ToArray().ToList();

                    logger.LogInformation("Converted string to bytes for intel ema sample");
                    // The header is tagged IntelEmaSample so the receiver can tell this payload
                    // apart from the other interrogator samples.
                    sampleMessage.SampleMessage = Utility.AddHeaderToSample(sampleBytes, InterrogatorEnumerations.IntelEmaSample);
                }
            }
            catch (Exception exception)
            {
                // The exception is only logged, so the caller still receives the empty message
                // created above.
                logger.LogError(exception, "Exception occurred while preparing samples");
            }

            return sampleMessage;
        }

        private bool IsIntelEmaToolInstalled()
        {
            return fileSystemWrapper.IsDirectoryExists(DefaultLocationOfEMA);
        }

        private async Task<bool> ExecuteAndGenerateFileAsync()
        {
            if (!IsIntelEmaToolInstalled())
            {
                logger.LogInformation("Intel EMA tool not installed");
                return false;
            }

            // The output folder is inserted without quotes, which works only while Destination
            // contains no spaces.
            var arguments = $"--noregistry --noconsole --writejson --filepath {Destination} --filename {EmaConfigFile}";

            // Create the process start information
            var psi = new ProcessStartInfo
            {
                FileName = ExecutablePath,
                Arguments = arguments
            };

            // The wrapper may return null, which the next line maps to DefaultExitCode.
            var result = await this.processWrapper.StartProcessAsync(new ProcessStartInformation()
            {
                ProcessStartInfo = psi,
                WaitforExitTimeOut = 60000
            }).ConfigureAwait(false);

            var exitCode = result?.ExitCode ?? DefaultExitCode;

            logger.LogDebug("ExitCode: {exitCode}", exitCode);

            // Only an exit code of exactly 0 counts as success; any other code, or a null result,
            // makes PrepareSamplesAsync skip the file read.
            if (exitCode == 0)
            {
                logger.LogInformation("Run EMA command successful");
                return true;
            }
            else
            {
                logger.LogError("Run EMA command failed.");
                return false;
            }
        }
    }
}
