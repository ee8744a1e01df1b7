/*
 * Resolves a target path for the download command. It expands %VAR% tokens, detects the %Encrypt%
 * prefix, and checks whether the path's drive is present, mounting the encrypted virtual drive
 * through a password prompt when the registry says it is not mounted. GetEncryptedDetails fills
 * ModifiedPath, DriveExist, HasEncryptRegistry and IsPathEncrypt, which callers read afterwards.
 * Per-user variables are rebuilt from the owner of an explorer process and the OS caption rather
 * than taken from this process's environment. The DriveMounted registry value coordinates mounting
 * with the external prompt process.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using VELVEREN.Win32.AppManagerBusiness.Handlers.AbstractHandlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Logging;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    ///   Handlers to handle the file path encryption request
    /// </summary>
    public class FilePathHandler : IFilePathHandler
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IAwProcess awProcess;
        private readonly IHelper helper;
        private readonly IUserProcessWrapper userProcess;
        private readonly ILogger<FilePathHandler> logger;
        private readonly IRegistryManager registryManager;
        private readonly IRegistryHelper registryHelper;

        /// <summary>
        /// Upper-case variable names that ReturnEnvironment resolves for the logged-in user through
        /// GetModifiedCommand instead of reading this process's environment.
        /// </summary>
        private static readonly ArrayList GlobalEnvs = new ArrayList { "USERNAME", "USERPROFILE", "APPDATA", "TEMP", "HOMEPATH" };

        /// <summary>
        ///   Constructor with support for Dependency Injection
        /// </summary>
        /// <param name="helper">IHelper</param>
        /// <param name="registryManager">IRegistryManager</param>
        /// <param name="registryHelper">IRegistryHelper</param>
        /// <param name="fileSystemWrapper">IFileSystemWrapper</param>
        /// <param name="awProcess">IAwProcess</param>
        /// <param name="userProcess">IUserProcessWrapper</param>
        /// <param name="logger">logger</param>
        public FilePathHandler(IHelper helper, IRegistryManager registryManager, IRegistryHelper registryHelper, IFileSystemWrapper fileSystemWrapper, IAwProcess awProcess, IUserProcessWrapper userProcess, ILogger<FilePathHandler> logger)
        {
            this.helper = helper;
            this.registryManager = registryManager;
            this.registryHelper = registryHelper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.awProcess = awProcess;
            this.userProcess = userProcess;
            this.logger = logger;
        }
        /// <summary>
        ///   Gets Modified path with Drive Letter
        /// </summary>
        public string ModifiedPath { get; private set; } = string.Empty;

        /// <summary>
        ///   Check whether the Drive is present in the device or not
        /// </summary>
        public bool DriveExist { get; private set; }

        /// <summary>
        ///   Check whether Encrypt Registry is available or not
        /// </summary>
        public bool HasEncryptRegistry { get; private set; }

        /// <summary>
        ///   Check whether it is Encrypted path or not
        /// </summary>
        public bool IsPathEncrypt { get; private set; }

        /// <summary>
        ///   Fetch the Encrypted File path
        /// </summary>
        /// <param name="path">to be encrypted</param>
        public void GetEncryptedDetails(string path)
        {
            // The class only ever sets these flags to true, so on a reused instance they also
            // carry values from earlier calls.
            try
            {
                // The prefix check is case-sensitive and needs the exact nine characters. For
                // example, registry drive "E" with "%Encrypt%\pkg\a.zip" gives ModifiedPath
                // "E:\pkg\a.zip". If the drive root is missing, ModifiedPath keeps its previous
                // value.
                if (path.Length >= 9 && path.Substring(0, 9).Equals("%Encrypt%"))
                {
                    IsPathEncrypt = true;
                    var baseKeySec = registryManager.OpenSubKey("SOFTWARE\\LANVAREN\\Encryption", false);
                    if (baseKeySec != null)
                    {
                        var encryptDrive = (string?)registryManager.GetValue(baseKeySec, "EncryptedVirtualDrive");
                        if (encryptDrive != null)
                        {
                            HasEncryptRegistry = true;
                            // Mounting is attempted before the existence check so that a
                            // successful prompt lets the drive pass that check.
                            EncryptedDriveMount(encryptDrive);

                            //to check whether drive is already mounted or not
                            if (fileSystemWrapper.IsDirectoryExists($"{encryptDrive}:"))
                            {
                                ModifiedPath = $"{encryptDrive}:{path.Substring(9)}";
                                DriveExist = true;
                            }
                        }
                    }
                }
                else
                {
                    // Everything before the first colon is treated as the drive letter; for
                    // example, "C:\pkg\a.zip" gives "C". EncryptedDriveMount acts only when this
                    // matches the registered encrypted drive.
                    var arr = path.Split(':');
                    EncryptedDriveMount(arr[0]);

                    // to check whether drive is already mounted or not
                    if (fileSystemWrapper.IsDirectoryExists($"{arr[0]}:"))
                    {
                        DriveExist = true;
                    }

                    // A plain path is passed through unchanged; only DriveExist depends on the
                    // check.
                    ModifiedPath = path;
                }
            }
            catch (System.Exception e)
            {
                // A failure, such as a null path, leaves every property set before the exception
                // as it was.
                logger.LogError(e, $"Failed to fetch the encryption details.");
            }
        }

        /// <summary>
        ///   Return environment variable
        /// </summary>
        /// <param name="command">Command that may have registry variables or not</param>
        /// <returns>string value of the command</returns>
        public string? ReturnEnvironment(string command)
        {
            try
            {
                var newcommand = command;
                var percentIndex = command.IndexOf("%");
                // Fewer than two % signs means there is nothing to expand, so the input is
                // returned as is.
                if (percentIndex == -1)
                {
                    return command;
                }

                if (command.IndexOf("%", percentIndex + 1) == -1)
                {
                    return command;
                }

                for (var i = 0; i < command.Length; i++)
                {
                    var percentIndex1 = command.IndexOf("%", i);
                    if (percentIndex1 == -1)
                    {
                        break;
                    }

                    var percentIndex2 = command.IndexOf("%", percentIndex1 + 1);
                    if (percentIndex2 == -1)
                    {
                        break;
                    }

                    // env is the text between a pair of % signs; for example, "%APPDATA%\x" gives
                    // "APPDATA".
                    var env = command.Substring(percentIndex1 + 1, percentIndex2 - percentIndex1 - 1);
                    // Only the token's validity is used: a valid logged-in user token selects the
                    // per-user lookup for GlobalEnvs names. It is disposed at the end of each
                    // iteration.
                    using var safeToken = helper.GetLoggedInUserToken();
                    // ENCRYPT is matched case-insensitively and replaced with a drive root such as
                    // "E:" from GetEncryptPath. When that returns null, the token stays in the
                    // string.
                    if (env.ToUpperInvariant().Equals("ENCRYPT"))
                    {
                        var path = GetEncryptPath();
                        if (path != null)
                        {
                            newcommand = newcommand.Replace(@"%" + env + @"%", path);
                        }
                    }
                    else if (!safeToken.IsInvalid && GlobalEnvs.Contains(env.ToUpperInvariant()))
                    {
                        newcommand = GetModifiedCommand(newcommand, env);
                    }
                    else
                    {
                        // Variables that are not set in the process environment stay in the string
                        // unchanged.
                        var environmentVariable = System.Environment.GetEnvironmentVariable(env);
                        if (environmentVariable != null)
                        {
                            newcommand = newcommand.Replace(@"%" + env + @"%", environmentVariable);
                        }
                    }

                    i = percentIndex2 - 1; // so that i++ gets the character after %
                }

                return newcommand;
            }
            catch (Exception ex)
            {
                // Any exception yields null instead of the input, so callers get no partial
                // expansion.
                logger.LogError(ex, "Exception");
                return null;
            }
        }

        /// <summary>
        ///   Mount the encrypted drive
        /// </summary>
        /// <param name="virtualDrive">path to be mounted</param>
        public void EncryptedDriveMount(string virtualDrive)
        {
            try
            {
                // The method returns early when the encryption key is absent, when virtualDrive is
                // not the registered encrypted drive, or when DriveMounted is already "1".
                var baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var baseKeySec = registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\Encryption");
                if (baseKeySec == null)
                {
                    return;
                }

                var encryptDrive = (string?)registryManager.GetValue(baseKeySec, "EncryptedVirtualDrive");
                if (encryptDrive == null || !encryptDrive.Equals(virtualDrive))
                {
                    return;
                }

                var encResult = (string?)registryManager.GetValue(baseKeySec, "DriveMounted");
                if (encResult == "1")
                {
                    return;
                }

                // The prompt executable is taken from the agent's .NET Framework binary folder.
                var agentBinaryNetFxPath = Path.Combine(helper.AgentBinaryNet462Path, "NativeEnrollment.exe");

                // DriveMounted is set to "2" before the prompt starts, so the result it writes stands.
                registryHelper.UpdateFileEncryptionRegistry("DriveMounted", "2");
                var promptRunning = false;
                using var safeToken = helper.GetLoggedInUserToken();
                // With a logged-in user the prompt is started through userProcess, which returns once
                // the prompt has closed. Otherwise it is started directly from this process.
                if (!safeToken.IsInvalid)
                {
                    userProcess.CreateProcessAsUser("\"" + agentBinaryNetFxPath + "\" EncryptionPromptPassord", null, "winlogon", out _);
                }
                else
                {
                    var processStartInfo = new ProcessStartInfo
                    {
                        FileName = agentBinaryNetFxPath,
                        Arguments = "EncryptionPromptPassord",
                        CreateNoWindow = false,
                        UseShellExecute = false
                    };
                    try
                    {
                        if (awProcess.Start(processStartInfo))
                        {
                            promptRunning = true;
                            Log.Logger.LogDebug($"Process Launched with ID : {awProcess.Id}");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.LogError(ex, $"Process Launch failed");
                    }
                }

                // The loop re-reads DriveMounted until it reads "1" or "0" or the prompt started
                // here has exited.
                encResult = (string?)registryManager.GetValue(baseKeySec, "DriveMounted");
                // Polling happens only for a prompt launched directly. After a user-session
                // launch, promptRunning is still false and the value is read once. Each pass waits
                // up to 200 ms for the process to exit.
                while (promptRunning && encResult != "1" && encResult != "0")
                {
                    promptRunning = !awProcess.WaitForExit(200);
                    encResult = (string?)registryManager.GetValue(baseKeySec, "DriveMounted");
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, $"Error occured during mounting of the drive.");
            }
        }

        /// <summary>
        ///   Fetch the encrypted path
        /// </summary>
        /// <returns>string encrypted path</returns>
        public string? GetEncryptPath()
        {
            // Returns a drive root such as "E:" only when the registry names a drive and, after a
            // mount attempt, that root exists; otherwise returns null.
            var baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var baseKeySec = registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\Encryption");
            if (baseKeySec != null)
            {
                var port = (string?)registryManager.GetValue(baseKeySec, "EncryptedVirtualDrive");
                if (port != null)
                {
                    EncryptedDriveMount(port);

                    // to check whether drive is already mounted or not
                    if (fileSystemWrapper.IsDirectoryExists($"{port}:"))
                    {
                        return port + ":";
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///   Fetch the AppData Path
        /// </summary>
        /// <returns>string AppData path</returns>
        private static string GetAppdata()
        {
            string partOflocation1;
            string partOflocation2;
            // The OS caption decides the profile layout; on non-XP systems the result looks like
            // "C:\Users\<user>\AppData\Roaming".
            if (GetOs().Contains("XP"))
            {
                partOflocation1 = System.Environment.GetEnvironmentVariable("SystemDrive") + @"\Documents and Settings\";
                partOflocation2 = @"\Application Data";
            }
            else
            {
                partOflocation1 = System.Environment.GetEnvironmentVariable("SystemDrive") + @"\Users\";
                partOflocation2 = @"\AppData\Roaming";
            }

            var name = GetUserName();
            return partOflocation1 + name + partOflocation2;
        }

        /// <summary>
        ///   Fetch the Home Path
        /// </summary>
        /// <returns>string HomePath</returns>
        private static string GetHomePath()
        {
            // Unlike the other helpers, this path has no drive letter, e.g. "\Users\<user>".
            var partOflocation1 = GetOs().Contains("XP") ? @"\Documents and Settings\" : @"\Users\";

            var name = GetUserName();
            return partOflocation1 + name;
        }

        /// <summary>
        ///   Returns the file path after replacing the given environment variable with local user uuid
        /// </summary>
        /// <param name="newcommand">path</param>
        /// <param name="env">environment variable</param>
        /// <returns>converted path </returns>
        private static string GetModifiedCommand(string newcommand, string env)
        {
            // The token is replaced as spelled in the command, since Replace is case-sensitive. A
            // name not listed below returns an empty string, not the input.
            string returnCommand = string.Empty;
            switch (env.ToUpperInvariant())
            {
                case "USERNAME":
                    returnCommand = newcommand.Replace("%" + env + "%", GetUserName());
                    break;
                case "USERPROFILE":
                    returnCommand = newcommand.Replace("%" + env + "%", GetUserProfile());
                    break;
                case "APPDATA":
                    returnCommand = newcommand.Replace("%" + env + "%", GetAppdata());
                    break;
                case "TMP":
                case "TEMP":
                    returnCommand = newcommand.Replace("%" + env + "%", GetTemp());
                    break;
                case "HOMEPATH":
                    returnCommand = newcommand.Replace("%" + env + "%", GetHomePath());
                    break;
            }

            return returnCommand;
        }

        /// <summary>
        ///   Fetch the OS name
        /// </summary>
        /// <returns>OS</returns>
        private static string GetOs()
        {
            var platform = new DeviceManagementProvider();
            // A null caption becomes an empty string, which the XP checks treat as a non-XP
            // system.
            return platform.GetOperatingSystem().Caption ?? string.Empty;
        }

        /// <summary>
        ///   Fetch the temp path
        /// </summary>
        /// <returns>string temp path</returns>
        private static string GetTemp()
        {
            string partOflocation1;
            string partOflocation2;
            if (GetOs().Contains("XP"))
            {
                partOflocation1 = System.Environment.GetEnvironmentVariable("SystemDrive") + @"\Documents and Settings\";
                partOflocation2 = @"\Local Settings\Temp";
            }
            else
            {
                partOflocation1 = System.Environment.GetEnvironmentVariable("SystemDrive") + @"\Users\";
                partOflocation2 = @"\AppData\Local\Temp";
            }

            var name = GetUserName();
            return partOflocation1 + name + partOflocation2;
        }

        /// <summary>
        ///   Fetch the user name string
        /// </summary>
        /// <returns>string</returns>
        private static string GetUserName()
        {
            var device = new DeviceManagementProvider();
            // The user is the owner of the first explorer process returned. With no explorer
            // running the name is empty, giving paths like "C:\Users\\AppData\Roaming".
            var processes = Process.GetProcessesByName("explorer");
            if (processes.Length == 0)
            {
                return string.Empty;
            }

            var uid = device?.GetProcess(processes[0].Id)?.GetOwner();
            return uid?.user ?? string.Empty;
        }

        /// <summary>
        ///   Fetch the User Profile
        /// </summary>
        /// <returns>string user profile</returns>
        private static string GetUserProfile()
        {
            var partOflocation2 = GetOs().Contains("XP") ? @"\Documents and Settings\" : @"\Users\";

            // The drive comes from the agent's own SystemDrive variable.
            var partOflocation1 = System.Environment.GetEnvironmentVariable("SystemDrive");
            var name = GetUserName();

            // Gives a path such as "C:\Users\<user>".
            return partOflocation1 + partOflocation2 + name;
        }
    }
}
