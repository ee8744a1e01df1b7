/*
 * Supplies workflow steps with details of a file or folder on the device: the path as given, a
 * version for files, and the last write time in Unix milliseconds. GetValueAsync checks whether a
 * file exists, then a directory, through the file system wrapper with WOW64 redirection off, and
 * GetEpochTime converts the timestamp. The result is a JSON object with a "value" member, or an
 * empty object when the path is missing or reading fails.
 */
namespace EvviNo.Hub.DeviceManagementResources.Files
{
    using Microsoft.Extensions.Logging;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using static System.Environment;
    using VELVEREN.Win32.Utilities;

    public class FileProvider : IChoiceValueProvider
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<FileProvider> logger;

        public FileProvider(IFileSystemWrapper fileSystemWrapper, ILogger<FileProvider> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// arguments must hold at least one element; it is read before the try, so an empty array
        /// throws to the caller. Environment variables are expanded only for the lookup, and the
        /// unexpanded text is what gets reported as the path.
        /// </summary>
        public Task<JToken> GetValueAsync(StepExecutionContext context, params string[] arguments)
        {
            JObject fileDetails = new JObject();
            var filePath = ExpandEnvironmentVariables(arguments[0]);
            var filePathToReturn = arguments[0];
            try
            {
                // Disable WOW64 file system redirection to enable access of physical 64 bit system file system directory ("sysnative")
                // from a 32 bit process
                InteropDefinitions.EnableWow64FSRedirection(false);

                if (fileSystemWrapper.IsFileExists(filePath))
                {
                    var fileVersion = fileSystemWrapper.GetVersion(filePath).ToString();
                    var fileModfiedTime = GetEpochTime(fileSystemWrapper.GetLastWriteTime(filePath));
                    var fileDetailsObj = new JObject()
                                            {
                                                { "path", filePathToReturn },
                                                { "version", fileVersion },
                                                { "modifiedon", fileModfiedTime }
                                            };
                    fileDetails.Add("value", fileDetailsObj);
                }
                else if (fileSystemWrapper.IsDirectoryExists(filePath))
                {
                    var fileModfiedTime = GetEpochTime(fileSystemWrapper.GetLastWriteTime(filePath));
                    var fileDetailsObj = new JObject()
                                            {
                                                { "path", filePathToReturn },
                                                { "modifiedon", fileModfiedTime }
                                            };
                    fileDetails.Add("value", fileDetailsObj);
                }
                
                // When neither a file nor a folder exists, fileDetails stays empty and an empty
                // object is returned.
                return Task.FromResult(JToken.FromObject(fileDetails,
                                                     new JsonSerializer()
                                                     {
                                                         NullValueHandling = NullValueHandling.Ignore
                                                     }));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to fetch file details for filepath - {filePath}", filePathToReturn);
                return Task.FromResult(JToken.FromObject(fileDetails));
            }
            finally
            {
                // This runs on every path, including exceptions, so redirection is turned back on
                // after each lookup.
                InteropDefinitions.EnableWow64FSRedirection(true);
            }
        }

        /// <summary>
        /// The DateTime's Kind decides the offset: UTC gives zero, while local or unspecified uses
        /// the local zone. For example, a UTC time 1.5 seconds after the Unix epoch yields 1500.
        /// </summary>
        private long GetEpochTime(DateTime date)
        {
            var defaultTime = new DateTimeOffset(date);
            defaultTime = defaultTime.ToUniversalTime();
            return defaultTime.ToUnixTimeMilliseconds();
        }

    }
}
