/*
 * Evaluates deployment-manifest properties for the user behind a given access token. The
 * constructor keeps a duplicate of the token and builds that user's environment block once.
 * CopyPropertyEvaluators stores one deferred callback per property, and each call runs GetValue,
 * which picks a registry, MSI, patch, disk-space or directory evaluator by the property's query
 * type. A registry query may feed the string it reads into a nested file or directory query, and a
 * directory query runs EvaluateFile on each candidate folder. HKCU and MSI lookups run while
 * impersonating the token and revert in finally blocks, and paths are expanded against the user's
 * environment block just before use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Converters;
using EvviNo.Hub.SfdAgent.Deployment.Utils;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Utils;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public sealed class ManifestPropertyEvaluator : IDisposable
    {
        /// <summary>
        /// Read only in the constructor, where it decides whether the environment block is passed
        /// through the WoW64 conversion.
        /// </summary>
        private readonly bool isWoW64;

        /// <summary>
        /// The evaluator's own copy from Duplicate, used for impersonation in EvaluateReg and
        /// EvaluateMsi and for building the environment block.
        /// </summary>
        private readonly SafeAccessTokenHandle tokenHandle;
        /// <summary>
        /// Built by CreateEnvironmentBlock from the token and passed to every ExpandEnvVars call,
        /// so %VAR% references resolve with the token user's variables.
        /// </summary>
        private readonly IntPtr environmentBlock;

        /// <summary>
        /// Supplies environment expansion, MSI version lookup, installed-update checks and the
        /// environment-block conversion.
        /// </summary>
        private readonly ISys sys;
        private readonly IAdvApi32 advApi32Wrapper;

        private bool disposed;

        public ManifestPropertyEvaluator(SafeAccessTokenHandle tokenHandle, bool isWoW64, ISys sys, IAdvApi32 advApi32Wrapper)
        {
            this.sys = sys;
            this.isWoW64 = isWoW64;
            this.advApi32Wrapper = advApi32Wrapper;

            // A failure is logged, not thrown, and construction goes on, so the caller gets no
            // error from here.
            if (!tokenHandle.Duplicate(out this.tokenHandle))
            {
                Logger.TraceSource.Error($"Duplicate Token failed. {Marshal.GetLastWin32Error()}");
            }

            // With bInherit false, the block holds only the user's variables and none copied from
            // this process's environment.
            if (!UserEnv.CreateEnvironmentBlock(this.tokenHandle, false, out environmentBlock))
            {
                Logger.TraceSource.Error($"CreateEnvironmentBlock failed. {Marshal.GetLastWin32Error()}");
                return;
            }

            // The conversion applies only on a 64-bit OS when the caller flags the target as
            // WoW64. The converted block replaces the original for all later expansions.
            if (Environment.Is64BitOperatingSystem && this.isWoW64)
            {
                sys.Amd64EnvironmentBlockToWow64(ref environmentBlock);
            }
        }

        public void Dispose()
        {
            // Only sets the flag, so calling it again does nothing.
            if (!disposed)
            {
                disposed = true;
            }
        }

        /// <summary>
        /// Returns false only when the target dictionary is null. No property is evaluated here:
        /// each gets a delegate that evaluates it when invoked.
        /// </summary>
        public bool CopyPropertyEvaluators(IEnumerable<DeploymentManifestProperty> manifestProperties, IDictionary<string, Func<object>> properties)
        {
            // An absent property list counts as success and adds nothing.
            if (manifestProperties == null)
            {
                return true;
            }

            if (properties == null)
            {
                return false;
            }

            foreach (var prop in manifestProperties)
            {
                // Each invocation calls GetValue again, so the value reflects the system at call
                // time. A failed evaluation is only logged, and whatever value GetValue produced
                // is still returned. Per the IDictionary contract, Add throws when two properties
                // share an Id. The delegates use this instance's token and environment block.
                properties.Add(prop.Id, () => { if (!GetValue(prop, out var value)) { Logger.TraceSource.Error("GetValue failed for property: " + prop.Id); }; return value; });
            }

            return true;
        }

        /// <summary>
        /// The return value says whether the check could be carried out. result says whether the
        /// file exists and passes every bound. A missing path or a directory gives true with result
        /// false.
        /// </summary>
        public bool EvaluateFile(string filePath, FileQuery fileQuery, out bool result)
        {
            result = false;
            FileInfo fileInfo;
            FileAttributes attrib;
            try
            {
                fileInfo = new FileInfo(filePath);
                attrib = fileInfo.Attributes;

                // -1 is the attribute sentinel for a path that does not exist.
                if (attrib == (FileAttributes)(-1))
                {
                    Logger.TraceSource.Information($"{filePath} not found.");
                    return true;
                }

                if (attrib.HasFlag(FileAttributes.Directory))
                {
                    Logger.TraceSource.Information($"{filePath} is a directory. Expecting a file.");
                    result = false;
                    return true;
                }
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                // A missing path can also surface as an exception. It is treated like the sentinel
                // case: success with result false.
                Logger.TraceSource.Information($"Path {filePath} not found {ex}.");
                return true;
            }
            catch (Exception ex)
            {
                // Any other error, such as a malformed path, means the evaluation itself failed.
                Logger.TraceSource.Error($"GetFileAttributes failed for file: {filePath} {ex}");
                return false;
            }

            // The checks run in the order size, version, date. Because && short-circuits, each
            // later check runs only while both retVal and result are still true.
            bool retVal = ValidateFileSize(filePath, fileInfo, fileQuery, out result);
            retVal = retVal && result && ValidateFileVersion(filePath, attrib, fileQuery, out result);
            retVal = retVal && result && ValidateFileDate(filePath, fileInfo, fileQuery, out result);

            Logger.TraceSource.Information($"File {filePath} returning: {retVal}. Result: {result}");
            return retVal;
        }

        /// <summary>
        /// Rejects a file that falls outside MinSize or MaxSize. A length equal to a bound passes,
        /// since both comparisons are strict.
        /// </summary>
        public bool ValidateFileSize(string filePath, FileInfo fileInfo, FileQuery fileQuery, out bool result)
        {
            // File Size check
            result = false;
            try
            {
                // A missing or unparsable bound leaves 0, which turns that bound off. For example,
                // MaxSize "1000" with a 1500-byte file gives result false, and MaxSize "abc"
                // imposes no limit.
                _ = long.TryParse(fileQuery.MinSize ?? string.Empty, out var minSize);
                _ = long.TryParse(fileQuery.MaxSize ?? string.Empty, out var maxSize);

                if (maxSize > 0 && fileInfo.Length > maxSize)
                {
                    Logger.TraceSource.Information($"File found, but size {fileInfo.Length} greater than {maxSize}.");
                    return true;
                }

                if (minSize > 0 && fileInfo.Length < minSize)
                {
                    Logger.TraceSource.Information($"File found, but size {fileInfo.Length} less than {minSize}.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"{filePath} {ex}");
                return false;
            }

            result = true;
            return true;
        }

        /// <summary>
        /// Reads the file's version only when MinVersion or MaxVersion is set. With no bounds, the
        /// file passes.
        /// </summary>
        public bool ValidateFileVersion(string filePath, FileAttributes attrib, FileQuery fileQuery, out bool result)
        {
            result = false;
            try
            {
                if (!string.IsNullOrEmpty(fileQuery.MaxVersion) || !string.IsNullOrEmpty(fileQuery.MinVersion))
                {
                    var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                    // Built from the four numeric fixed-info parts, not the FileVersion text. For
                    // example, parts 10, 0, 19041 and 1 give 10.0.19041.1.
                    var version = new Version($"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}");
                    // An inclusive range check applies unless CheckEquals is explicitly specified
                    // as false.
                    if (!CheckVersion(version, fileQuery.MinVersion, fileQuery.MaxVersion, checkEquality: !fileQuery.CheckEqualsSpecified || fileQuery.CheckEquals, out result))
                    {
                        Logger.TraceSource.Information("File found, there was a problem checking the file version");
                        return false;
                    }

                    if (!result)
                    {
                        Logger.TraceSource.Information($"File found, but version {version} not withing range {fileQuery.MinVersion} to {fileQuery.MaxVersion} or equality check failed. CheckEqualsSpecified: {fileQuery.CheckEqualsSpecified}, CheckEquals: {fileQuery.CheckEquals}.");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"{filePath} {ex}");
                return false;
            }

            result = true;
            return true;
        }

        /// <summary>
        /// Turns one manifest property into a value. Literal text wins over any query. Each query's
        /// value is tagged with its PropertyType through AddTag.
        /// </summary>
        private bool GetValue(DeploymentManifestProperty property, out object value)
        {
            if (property.Text != null)
            {
                value = property.Text;
                return true;
            }

            // A property with neither text nor a query gives null and failure.
            if (property.Item == null)
            {
                value = null;
                return false;
            }

            // A top-level directory query has no parent folder. Its value is false, true, or the
            // expanded path string, as EvaluateDir explains.
            if (property.Item is DirectoryQuery directoryQuery)
            {
                bool retval = EvaluateDir(directoryQuery, null, out var val);
                value = val;
                value.AddTag(PropertyType.File);
                return retval;
            }

            // The value is free megabytes as a long, or 0 when the volume is not supported.
            if (property.Item is GetDiskFreeSpaceEx getDiskFreeSpaceEx)
            {
                bool retVal = EvaluateRemainingDiskSize(getDiskFreeSpaceEx, out var val);
                value = val;
                value.AddTag(PropertyType.Disk);
                return retVal;
            }

            if (property.Item is MSIQuery msiQuery)
            {
                bool retVal = EvaluateMsi(msiQuery, out var val);
                value = val;
                value.AddTag(PropertyType.Msi);
                return retVal;
            }

            // Unlike the other branches, the value is tagged only when the registry evaluation
            // succeeds.
            if (property.Item is RegistryQuery registryQuery)
            {
                if (EvaluateReg(registryQuery, out value))
                {
                    value.AddTag(PropertyType.Reg);
                    return true;
                }

                return false;
            }

            if (property.Item is PatchQuery patchQuery)
            {
                // EvaluatePatch always reports success, so the value is just whether the update is
                // installed.
                bool retVal = EvaluatePatch(patchQuery, out bool val);
                value = val;
                value.AddTag(PropertyType.Patch);
                return retVal;
            }

            // An unrecognised query type is returned unchanged as the value, together with
            // failure.
            Logger.TraceSource.Warning(property.Item?.GetType().FullName + " not supported");
            value = property.Item;
            return false;
        }

        /// <summary>
        /// Reads a key, and optionally a value, then optionally passes the value to a nested file
        /// or directory query. A missing key or missing value gives success with value false.
        /// </summary>
        private bool EvaluateReg(RegistryQuery registryQuery, out object value)
        {
            value = null;
            RegistryQueryKey key = registryQuery.Key;
            string subKey = registryQuery.SubKey;
            string valueKey = registryQuery.ValueName;
            // Without a value name, only the key's existence is tested.
            bool valueSpecified = valueKey != null;

            // A nested query needs a string read from a named value, so a child without a value
            // name is rejected before any registry access.
            if (!valueSpecified && registryQuery.Item != null)
            {
                Logger.TraceSource.Error("No value specified to read to pass to child");
                return false;
            }

            if (!GetRegistryHive(key, out RegistryHive rootHive))
            {
                Logger.TraceSource.Error($"Bad hive value '{key}'");
                return false;
            }

            // Request handle for logged-on user, when HKCU is queried
            SafeRegistryHandle currentUserHandle = null; // if this remains null, will be treated as Window default; "current user"
            // HKCU has to mean the token user's hive rather than the process's, so the thread
            // impersonates the token first.
            bool hkcuView = (registryQuery.Key == RegistryQueryKey.HKCU);
            if (hkcuView)
            {
                Logger.TraceSource.Information("Impersonating logged on user");
                if (!advApi32Wrapper.ImpersonateLoggedOnUser(tokenHandle))
                {
                    Logger.TraceSource.Error($"ImpersonateLoggedOnUser failed err={Marshal.GetLastWin32Error()}");
                    // Clearing the flag also stops the finally block from calling RevertToSelf
                    // when impersonation never began.
                    hkcuView = false;
                }
                else
                {
                    Logger.TraceSource.Error("Impersonation successful. Get handle for current user's root branch in the registry.");
                    // While impersonating, this opens the root of the impersonated user's hive
                    // with read access.
                    int rv = advApi32Wrapper.RegOpenCurrentUser(InteropConstants.KeyRead, out currentUserHandle);
                    if (rv != 0)
                    {
                        Logger.TraceSource.Error($"RegOpenCurrentUser failed with err {rv}");
                        // A null handle makes the code below fall back to OpenBaseKey with
                        // RegistryHive.CurrentUser.
                        currentUserHandle = null;
                    }
                }
            }

            // An explicit 32- or 64-bit view is used only on a 64-bit OS and only when Win64 was
            // specified. Otherwise the default view for this process applies.
            RegistryView registryView = RegistryView.Default;
            if (Environment.Is64BitOperatingSystem)
            {
                Logger.TraceSource.Information("64BitOperatingSystem");
                if (registryQuery.Win64Specified)
                {
                    registryView = registryQuery.Win64 ? RegistryView.Registry64 : RegistryView.Registry32;
                    Logger.TraceSource.Information($"Using view {registryView}");
                }
            }

            object hkcuValue = null;
            RegistryKey hive = null;
            try
            {
                // when current use handle request failed, default to Window's "current user", via RegistryHive
                hive = currentUserHandle != null
                    ? RegistryKey.FromHandle(currentUserHandle, registryView)
                    : RegistryKey.OpenBaseKey(rootHive, registryView);

                // Opened read-only. The hive and the subkey are both released before the child
                // query runs.
                var registryKey = hive.OpenSubKey(subKey, false);
                // A missing subkey is a normal outcome: success with value false.
                if (registryKey == null)
                {
                    value = false;
                    return true;
                }

                using (registryKey)
                {
                    // If we dont have to extract a value, the existence of key is fine
                    if (valueSpecified)
                    {
                        hkcuValue = registryKey.GetValue(valueKey);
                        if (hkcuValue == null)
                        {
                            Logger.TraceSource.Error($"Required Value '{valueKey}' not found at '{key}\\{subKey} bstrValueName'");
                            value = false;
                            return true;
                        }

                        // GetValue returns REG_DWORD and REG_QWORD data as signed numbers, so they
                        // are reinterpreted as unsigned. For example, a stored 0xFFFFFFFF reads as
                        // -1 and becomes 4294967295.
                        switch (registryKey.GetValueKind(valueKey))
                        {
                            case RegistryValueKind.DWord:
                                hkcuValue = (uint)(int)hkcuValue;
                                break;

                            case RegistryValueKind.QWord:
                                hkcuValue = (ulong)(long)hkcuValue;
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Problem reading key Value. ({registryQuery.Key}/{registryQuery.SubKey} {valueKey}) failed - {ex}");
                value = false;
                return false;
            }
            finally
            {
                // Runs on every exit path from the try, including the early returns, so
                // impersonation never outlives this method.
                hive?.Dispose();
                if (hkcuView && !advApi32Wrapper.RevertToSelf())
                {
                    Logger.TraceSource.Error($"RevertToSelf failed err={Marshal.GetLastWin32Error()}");
                }
            }

            // Without a child query, the value is true for an existing key, or the converted data
            // of the named value.
            bool fEvaluationResult = true;
            if (!valueSpecified)
            {
                value = true;
            }
            else
            {
                value = hkcuValue;
            }

            // The registry string is used as the parent folder of the file. Non-string data such
            // as a DWORD fails the evaluation.
            if (registryQuery.Item is FileQuery fileQuery)
            {
                var keyValue = hkcuValue as string;
                if (hkcuValue != null && keyValue == null)
                {
                    Logger.TraceSource.Error($"Has FileQuery and invalid input type {hkcuValue}");
                    return false;
                }

                // With a child query, the value becomes the child's outcome and no longer holds
                // the registry data.
                fEvaluationResult = EvaluateFile(fileQuery, keyValue, out var fileExists);
                value = fileExists;
            }
            else if (registryQuery.Item is DirectoryQuery folderQuery)
            {
                var parentDir = hkcuValue as string;
                if (hkcuValue != null && parentDir == null)
                {
                    Logger.TraceSource.Error($"Has DirectoryQuery and invalid input type {hkcuValue}");
                    return false;
                }

                // Here the value can be the expanded directory path string, as well as true or
                // false.
                fEvaluationResult = EvaluateDir(folderQuery, parentDir, out var parentDirExists);
                value = parentDirExists;
            }
            else if (registryQuery.Item != null)
            {
                // Only file and directory child queries are supported. Any other type fails, but
                // the value read from the key is kept.
                Logger.TraceSource.Error($"Invalid child query type {registryQuery.Item}");
                fEvaluationResult = false;
            }

            Logger.TraceSource.Trace($"Evaluated: {fEvaluationResult}, value: {value}", fEvaluationResult ? TraceEventType.Information : TraceEventType.Error);

            return fEvaluationResult;
        }

        /// <summary>
        /// Maps the five supported manifest hive names to RegistryHive. Any other value fails.
        /// </summary>
        private bool GetRegistryHive(RegistryQueryKey queryKey, out RegistryHive hive)
        {
            switch (queryKey)
            {
                case RegistryQueryKey.HKLM:
                    hive = RegistryHive.LocalMachine;
                    return true;

                case RegistryQueryKey.HKCU:
                    hive = RegistryHive.CurrentUser;
                    return true;

                case RegistryQueryKey.HKCR:
                    hive = RegistryHive.ClassesRoot;
                    return true;

                case RegistryQueryKey.HKU:
                    hive = RegistryHive.Users;
                    return true;

                case RegistryQueryKey.HKCC:
                    hive = RegistryHive.CurrentConfig;
                    return true;

                default:
                    Logger.TraceSource.Error($"unknown registry hive: {queryKey}");
                    hive = default(RegistryHive);
                    return false;
            }
        }

        /// <summary>
        /// Both codes are optional. When both are given, the product must be installed and in
        /// range, and the upgrade code must have a related product. With neither given, result is
        /// true.
        /// </summary>
        private bool EvaluateMsi(MSIQuery msiQuery, out bool result)
        {
            result = false;
            var upgradeCode = msiQuery.UpgradeCode;
            var productCode = msiQuery.ProductCode;

            Logger.TraceSource.Information("Impersonating logged on user");
            // If impersonation fails, the MSI queries still run, but under the process's own
            // identity.
            var isImpersonating = advApi32Wrapper.ImpersonateLoggedOnUser(tokenHandle);
            if (!isImpersonating)
            {
                Logger.TraceSource.Error($"ImpersonateLoggedOnUser failed err= {Marshal.GetLastWin32Error()}");
            }

            try
            {
                if (!string.IsNullOrEmpty(productCode))
                {
                    // When the product is not installed, the check succeeds with result false.
                    // Only an error reported by the lookup fails it.
                    if (!sys.GetMsiProductVersion(productCode, out var msiVersion, out var msiError))
                    {
                        if (!msiError)
                        {
                            Logger.TraceSource.Warning("Installation not found for product " + productCode);
                            return true;
                        }

                        return false;
                    }

                    // Uses the same range rules as the file version check. Unparsable bounds fail
                    // the evaluation.
                    if (!CheckVersion(msiVersion, msiQuery.MinVersion, msiQuery.MaxVersion, checkEquality: !msiQuery.CheckEqualsSpecified || msiQuery.CheckEquals, out result))
                    {
                        return false;
                    }

                    if (!result)
                    {
                        return true;
                    }
                }

                if (!string.IsNullOrEmpty(upgradeCode))
                {
                    int nProductIndex = 0;
                    // Only index 0 is queried, so one related product is enough to pass.
                    if (Msi.EnumRelatedProducts(upgradeCode, nProductIndex, out string bstrProductCode))
                    {
                        Logger.TraceSource.Verbose("Related product " + bstrProductCode + " found for UpgradeCode " + upgradeCode);
                    }
                    else
                    {
                        Logger.TraceSource.Verbose("No related products found for UpgradeCode " + upgradeCode);
                        return true;
                    }
                }

                // Reached only when every supplied code passed.
                Logger.TraceSource.Information("Msi ProductCode: " + productCode + ", UpgradeCode: " + upgradeCode + " Evaluated True");
                result = true;
                return true;
            }
            finally
            {
                // Reverts only if impersonation actually started. This happens for every return
                // inside the try.
                if (isImpersonating && !advApi32Wrapper.RevertToSelf())
                {
                    Logger.TraceSource.Error($"RevertToSelf failed err={Marshal.GetLastWin32Error()}");
                }
            }
        }

        /// <summary>
        /// Returns false only when a bound cannot be parsed. result says whether the version is in
        /// range. An empty or missing bound stays null, and comparing against a null Version never
        /// rejects.
        /// </summary>
        private bool CheckVersion(Version version, string minVer, string maxVer, bool checkEquality, out bool result)
        {
            result = false;
            Version min = null;
            Version max = null;

            if (!minVer.IsNullOrEmpty() && !VersionConverter.TryParse(minVer, out min))
            {
                Logger.TraceSource.Error("min version " + minVer + " parsing failed.");
                return false;
            }

            if (!maxVer.IsNullOrEmpty() && !VersionConverter.TryParse(maxVer, out max))
            {
                Logger.TraceSource.Error("max version " + maxVer + " parsing failed.");
                return false;
            }

            // Inclusive range. For example, min 1.0 and max 2.0 accept both 1.0 and 2.0.
            if (checkEquality)
            {
                if (version < min || (max != null && version > max))
                {
                    Logger.TraceSource.Information($"File version {version} is not within or equal to {min} and {max}");
                    return true;
                }
            }
            else
            {
                // Also true when both bounds are null. With equality disabled and equal bounds,
                // the test is "not equal to". For example, min = max = 3.1 rejects 3.1 and accepts
                // 3.2.
                if (min == max)
                {
                    result = (version != min);
                    Logger.TraceSource.Information($"File version {version} inequality check to {minVer}: {result}");
                    return true;
                }

                // Exclusive range. For example, min 1.0 and max 2.0 reject both 1.0 and 2.0 but
                // accept 1.5.
                if (version <= min || (max != null && version >= max))
                {
                    Logger.TraceSource.Information($"File version {version} is not within {min} and {max}");
                    return true;
                }
            }

            Logger.TraceSource.Information($"File version {version} is within {min} and {max}");
            result = true;
            return true;
        }

        /// <summary>
        /// Only the volume that holds the system directory is supported. The result is whole
        /// megabytes, rounded down.
        /// </summary>
        private bool EvaluateRemainingDiskSize(GetDiskFreeSpaceEx getDiskFreeSpaceEx, out long result)
        {
            result = 0;

            var volumePropertyId = getDiskFreeSpaceEx.VolumePropertyId;

            if (string.Equals(volumePropertyId, "SystemDrive", StringComparison.OrdinalIgnoreCase))
            {
                DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory));
                // For example, 5,368,709,120 free bytes / 1,048,576 = 5120 MB.
                result = driveInfo.AvailableFreeSpace / (1024 * 1024);

                Logger.TraceSource.Verbose($"Available disk size on volume {driveInfo.Name} is {result}MB");

                return true;
            }
            else
            {
                Logger.TraceSource.Error($"{volumePropertyId} volume is not supported");
                return false;
            }
        }

        /// <summary>
        /// result becomes false when nothing is found, the expanded path string when only existence
        /// is checked and the path exists, or true when the child file is found. Only a
        /// subdirectory-enumeration error returns false.
        /// </summary>
        private bool EvaluateDir(DirectoryQuery directoryQuery, string dir, out object result)
        {
            result = false;
            // A null parent folder leaves the query path as given. A relative query path is then
            // relative to the process's current directory.
            string path = Path.Combine(dir ?? string.Empty, directoryQuery.Path);
            // A missing or non-numeric Depth parses as 0, which means the path itself is checked
            // and no subfolders are searched.
            int.TryParse(directoryQuery.Depth, out var depth);

            // Expand the variables as late as possible to ensure that the latest variables get expanded.
            if (!sys.ExpandEnvVars(environmentBlock, path, out path))
            {
                Logger.TraceSource.Warning($"Problem expanding environment variables for path: {path}");
            }

            Stack<string> currentDirPathsToEvaluate = new Stack<string>();
            List<string> nextDirPathsToEvaluate = new List<string>();

            currentDirPathsToEvaluate.Push(path);

            // Breadth-first descent. Each pass replaces the set with the subdirectories one level
            // further down. For example, with Depth 2, C:\A holding B and C, and B holding X, the
            // passes give {B, C} and then {B\X}.
            for (int i = 0; i < depth; i++)
            {
                nextDirPathsToEvaluate.Clear();
                while (currentDirPathsToEvaluate.Count > 0)
                {
                    var dirPath = currentDirPathsToEvaluate.Pop();
                    try
                    {
                        // An access-denied folder is skipped with a warning. Any other enumeration
                        // error fails the whole evaluation.
                        nextDirPathsToEvaluate.AddRange(Directory.GetDirectories(dirPath));
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Logger.TraceSource.Warning($"'{dirPath}' access denied.");
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceSource.Error($"Sub directory enumeration failed for path = {dirPath} {ex}");
                        return false;
                    }
                }

                currentDirPathsToEvaluate = new Stack<string>(nextDirPathsToEvaluate);
            }

            // Check if dir/file exists
            if (depth == 0 || (depth > 0 && directoryQuery.Item == null))
            {
                try
                {
                    var fileInfo = new FileInfo(path);
                    // FileInfo's attributes also cover directories, so either kind of path counts
                    // as existing.
                    if (fileInfo?.Attributes == (FileAttributes)(-1))
                    {
                        Logger.TraceSource.Information($"{path} not found.");
                        result = false;
                        return true;
                    }

                    // On success, the value is the expanded path rather than true.
                    result = path;
                }
                catch (UnauthorizedAccessException)
                {
                    // Access denied leaves result false, and evaluation still reports success.
                    Logger.TraceSource.Warning($"'{path}' access denied.");
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error($"{path} - {ex}");
                    result = false;
                    return true;
                }
            }

            // With Depth 0, the only candidate is the path itself. Otherwise, every folder exactly
            // Depth levels below it is a candidate. The first candidate holding a matching child
            // wins.
            if (directoryQuery.Item != null)
            {
                // Expand the variables as late as possible to ensure that the latest variables get expanded.
                if (!sys.ExpandEnvVars(environmentBlock, directoryQuery.Item.Name, out var childFilePath2))
                {
                    Logger.TraceSource.Warning($"Problem expanding environment variables for path: {directoryQuery.Item.Name}");
                    childFilePath2 = directoryQuery.Item.Name;
                }

                while (currentDirPathsToEvaluate.Count > 0)
                {
                    var dirPath = currentDirPathsToEvaluate.Pop();
                    var fileSystemPath = Path.Combine(dirPath, childFilePath2);
                    // A candidate whose check errors is logged and skipped, the same as a
                    // non-match.
                    if (EvaluateFile(fileSystemPath, directoryQuery.Item, out var childExists))
                    {
                        if (childExists)
                        {
                            Logger.TraceSource.Verbose("directory " + dirPath + " has the child " + childFilePath2 + ".");
                            result = true;
                            return true;
                        }

                        Logger.TraceSource.Information("Evaluation of child " + childFilePath2 + " at location " + dirPath + " failed.");
                    }
                    else
                    {
                        Logger.TraceSource.Warning("Child " + childFilePath2 + " evaluation at " + dirPath + " subdirectory failed.");
                    }
                }

                result = false;
                Logger.TraceSource.Information(directoryQuery?.Item?.Name + " file not found.");
            }

            Logger.TraceSource.Information($"{directoryQuery?.Path} {directoryQuery?.Item?.Name} returning result {result}");
            return true;
        }

        /// <summary>
        /// Combines the parent folder with the file name, expands the result, then runs the
        /// attribute, size, version and date checks.
        /// </summary>
        private bool EvaluateFile(FileQuery fileQuery, string dir, out bool result)
        {
            result = false;
            string path = Path.Combine(dir ?? string.Empty, fileQuery.Name);

            // Expand the variables as late as possible to ensure that the latest variables get expanded.
            if (!sys.ExpandEnvVars(environmentBlock, path, out path))
            {
                // Here an expansion failure fails the evaluation, whereas EvaluateDir logs it and
                // carries on.
                return false;
            }

            return EvaluateFile(path, fileQuery, out result);
        }

        /// <summary>
        /// Compares the bounds tick for tick against the UTC last-write time, so the Kind of a
        /// bound is ignored. Bounds equal to the write time pass.
        /// </summary>
        private bool ValidateFileDate(string filePath, FileInfo fileInfo, FileQuery fileQuery, out bool result)
        {
            // File last modified date check
            result = false;
            try
            {
                DateTime minDate = fileQuery.MinDate;
                DateTime maxDate = fileQuery.MaxDate;

                // A bound for which IsDefault is true is unset and skipped.
                if (!minDate.IsDefault() && minDate > fileInfo.LastWriteTimeUtc)
                {
                    Logger.TraceSource.Information($"File modified on {fileInfo.LastWriteTimeUtc}, before minimum time {minDate}.");
                    return true;
                }

                if (!maxDate.IsDefault() && maxDate < fileInfo.LastWriteTimeUtc)
                {
                    Logger.TraceSource.Information($"File modified on {fileInfo.LastWriteTimeUtc}, after max time {maxDate}.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"{filePath} {ex}");
                return false;
            }

            result = true;
            return true;
        }

        /// <summary>
        /// Passes the article ID and minimum version straight to sys.IsUpdateInstalled and always
        /// reports success.
        /// </summary>
        private bool EvaluatePatch(PatchQuery patchQuery, out bool value)
        {
            value = sys.IsUpdateInstalled(patchQuery.ArticleID, patchQuery.MinVersion);
            return true;
        }
    }
}
