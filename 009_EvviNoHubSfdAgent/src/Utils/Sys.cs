/*
 * Gathers operating-system facts and does Windows-level helper work: reading COM DLL registrations
 * and file versions, redirecting system paths for 64-bit access, reporting boot time and lazily
 * evaluated system properties, rewriting native environment blocks, and querying MSI products,
 * registry copies and installed updates. The static helpers stand alone: GetFileVersion runs its
 * path through PathToWin64Path, and SetLanvaRenMdmPath uses GetDllPath under a process-wide flag.
 * Instance members pass their work to injected wrappers for flags, native calls, access control
 * and update queries, so their results depend on those implementations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Microsoft.Win32;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.SfdAgent.Common.Converters;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Security;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public class Sys : ISys
    {
        /// <summary>
        /// Static, so it is shared by every instance and records for the whole process that
        /// SetLanvaRenMdmPath has already run.
        /// </summary>
        private static bool pathSet;
        private readonly IAccessControl accessControl;
        private readonly ISfdFlags sfdFlags;
        private readonly IAdvApi32 advApi32Wrapper;
        private readonly INTDll ntdllWrapper;
        private readonly IWindowsUpdateQuery windowsUpdateQuery;

        public Sys(IAccessControl accessControl, ISfdFlags sfdFlags, IAdvApi32 advApi32Wrapper, INTDll ntdllWrapper, IWindowsUpdateQuery windowsUpdateQuery)
        {
            this.accessControl = accessControl;
            this.sfdFlags = sfdFlags;
            this.advApi32Wrapper = advApi32Wrapper;
            this.ntdllWrapper = ntdllWrapper;
            this.windowsUpdateQuery = windowsUpdateQuery;
        }

        /// <summary>
        /// Lower-cased so PathToWin64Path can do a case-insensitive containment test against an
        /// already lower-cased input path.
        /// </summary>
        private static string SystemPath => Environment.GetFolderPath(Environment.SpecialFolder.Windows).ToLower();

        /// <summary>
        /// Gets the path to a 64 bits dll registered with the current computer.
        /// </summary>
        /// <param name="comGuid">The com GUID key</param>
        public static string GetDllPath(string comGuid)
        {
            // Opens the 64-bit registry view explicitly, so a 32-bit process still reads the
            // 64-bit class registrations rather than the redirected WOW64 ones.
            using var root = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
            try
            {
                using var inproc = root.OpenSubKey($@"CLSID\{comGuid}\InprocServer32", RegistryKeyPermissionCheck.ReadSubTree);
                // The default (unnamed) value of InprocServer32 holds the DLL path; a missing key
                // gives null through the null-conditional, and a non-string value throws on the
                // cast, which the catch logs before null is returned.
                return (string)inproc?.GetValue(string.Empty);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Could not find the DLL path due to following exception {e.Message}, trace: {e.StackTrace}");
            }

            return null;
        }

        /// <summary>
        /// Gets the version of a file if it exists.
        /// </summary>
        /// <param name="path">The path to the file</param>
        public static string GetFileVersion(string path)
        {
            // Conversion comes first so that a 32-bit process checks and reads the real 64-bit
            // system file rather than its WOW64-redirected copy.
            path = PathToWin64Path(path);
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (!File.Exists(path))
            {
                return null;
            }

            var versionInfo = FileVersionInfo.GetVersionInfo(path);
            return versionInfo?.FileVersion;
        }

        /// <summary>
        /// Gets the 64-bit path to a file if it exists.
        /// </summary>
        /// <param name="path">The path to the file</param>
        public static string PathToWin64Path(string path)
        {
            // Paths that are empty, already use sysnative, or lie outside the Windows folder come
            // back unchanged. Otherwise the whole path is lower-cased before replacement, so
            // "C:\Windows\System32\foo.dll" becomes "c:\windows\sysnative\foo.dll". A path under
            // the Windows folder without "system32" still comes back lower-cased.
            return string.IsNullOrEmpty(path) || path.ToLower().Contains(@"\sysnative") || !path.ToLower().Contains(SystemPath)
                ? path
                : path.ToLower().Replace("system32", "sysnative");
        }

        /// <summary>
        /// Sets the directory from where the LanvaRenMdm.dll can be loaded.
        /// </summary>
        public static void SetLanvaRenMdmPath()
        {
            if (pathSet)
            {
                return;
            }

            // The flag is set before the lookup, so a missing registration or an exception is
            // never retried in the same process.
            pathSet = true;

            try
            {
                var dllPath = GetDllPath("{9373DB1D-F6CB-4A66-BD39-ABFEB3A5B523}");
                if (dllPath.IsNullOrEmpty())
                {
                    Logger.TraceSource.Warning("LanvaRenMdm.dll not registered.");
                    return;
                }

                var sys32Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32");
                // The DLL directory is added only when the registered DLL lies outside System32;
                // the prefix test ignores case, so "c:\windows\system32\x.dll" counts as inside.
                if (!dllPath.StartsWith(sys32Path, StringComparison.OrdinalIgnoreCase))
                {
                    Kernel32.SetDllDirectory(Path.GetDirectoryName(dllPath));
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Warning($"Exception when trying to find the registered location of LanvaRenMdm. Exception: {e.Message}");
            }
        }

        /// <summary>Gets the system boot time.</summary>
        public DateTime GetBootTime()
        {
            // A configured override wins over the measured value, and it is returned as read from
            // the flag store.
            if (sfdFlags.GetFlag("RebootTimeOverride", out DateTime value))
            {
                Logger.TraceSource.Information("System Boot Time Overridden.");
                // When the stored override equals the minimum date, the current UTC time is
                // returned instead and the flag is written back with true.
                if (value == DateTime.MinValue.ToUniversalTime())
                {
                    value = DateTime.UtcNow.ToUniversalTime();
                    sfdFlags.SetFlag("RebootTimeOverride", true);
                }

                return value;
            }

            // Boot time is now minus the uptime tick count; a TickCount64 of 3,600,000 ms gives a
            // boot time one hour before the call.
            return DateTime.UtcNow.Subtract(TimeSpan.FromMilliseconds(Kernel32.TickCount64));
        }

        /// <summary>Gets the system properties.</summary>
        public bool GetSystemProperties(out IDictionary<string, Func<object>> evaluators)
        {
            // Each entry is a delegate, so values are computed on every call rather than when the
            // dictionary is built; the method itself always returns true.
            evaluators = new Dictionary<string, Func<object>>
            {
                { "VersionNT", () => GetVersionData("VersionNT") },
                { "VersionNT64", () => GetVersionData("VersionNT64") },
                { "TerminalServer", () => GetVersionData("TerminalServer") },
                { "NTProductType", () => GetVersionData("NTProductType") },
                { "WindowsBuild", () => GetVersionData("WindowsBuild") },
                { "SystemLanguageId", () => Kernel32.GetDefaultLangID() }
            };
            // A failed memory query is only logged; the lambda still returns whatever the out
            // structure holds.
            evaluators.Add("PhysicalMemory", () =>
            {
                if (!Kernel32.GetGlobalMemoryStatus(out var info))
                {
                    Logger.TraceSource.Error($"GlobalMemoryStatusEx failed. {Marshal.GetLastWin32Error()}");
                }

                // Dividing by 1048576 converts bytes to mebibytes, so 17,179,869,184 bytes yields
                // 16384.
                return info.TotalPhys / Convert.ToUInt64(1048576);
            });
            evaluators.Add("AvailPhysMem", () =>
            {
                if (!Kernel32.GetGlobalMemoryStatus(out var info))
                {
                    Logger.TraceSource.Error($"GlobalMemoryStatusEx failed. {Marshal.GetLastWin32Error()}");
                }

                return info.AvailPhys / Convert.ToUInt64(1048576);
            });
            evaluators.Add("DevicePowerLevel", () =>
            {
                var batteryInformation = default(SystemPowerStatus);
                if (!Kernel32.GetPowerStatus(ref batteryInformation))
                {
                    Logger.TraceSource.Error($"GetSystemPowerStatus failed. {Marshal.GetLastWin32Error()}");
                }

                // BatteryLifePercent is returned even when the power query failed, in which case
                // it is the default value of the structure.
                return batteryInformation.BatteryLifePercent;
            });
            evaluators.Add("System64Folder", () => Environment.GetFolderPath(Environment.SpecialFolder.System));
            evaluators.Add("SystemFolder", () => Environment.GetFolderPath(Environment.SpecialFolder.SystemX86));
            evaluators.Add("ProgramFilesFolder", () => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
            evaluators.Add("ProgramFiles64Folder", () => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            return true;
        }

        /// <summary>Gets the version data for the operating system.</summary>
        public object GetVersionData(string propertyName)
        {
            var version = Environment.OSVersion.Version;
            // The native version query runs on every call, even for the cases that use only
            // Environment.OSVersion, and a failure is logged but does not stop the switch.
            if (!Kernel32.GetOSVersion(out var versionInfo))
            {
                Logger.TraceSource.Error($"GetVersionEx failed. {Marshal.GetLastWin32Error()}");
            }

            switch (propertyName)
            {
                case "VersionNT":
                    // Encodes major and minor as one number, so version 6.3 yields 603 and 10.0
                    // yields 1000.
                    return version.Major * 100 + version.Minor;
                case "VersionNT64":
                    // On a 32-bit operating system this property is null rather than a number,
                    // which lets callers tell the two apart.
                    if (!Environment.Is64BitOperatingSystem)
                    {
                        return null;
                    }

                    return version.Major * 100 + version.Minor;
                case "TerminalServer":
                    // True when the terminal-services bit is set in the suite mask returned by the
                    // native version query.
                    return ((OSVersionSuiteMasks)versionInfo.SuiteMask).HasFlag(OSVersionSuiteMasks.VER_SUITE_TERMINAL);
                case "NTProductType":
                    return versionInfo.ProductType;
                case "WindowsBuild":
                    return versionInfo.BuildNumber;
                default:
                    return null;
            }
        }

        /// <summary>Expands the environment strings in a string.</summary>
        public bool ExpandEnvVars(IntPtr env, string envString, out string expandedEnvString)
        {
            // The given environment block is tried first through the ntdll wrapper.
            if (ntdllWrapper.ExpandEnvironmentStrings(env, envString, out expandedEnvString))
            {
                return true;
            }

            Logger.TraceSource.Error($@"ExpandEnvironmentStrings('{envString}') {Marshal.GetLastWin32Error()}");

            // try Win32 API if NTDLL failed. If ExpandEnvironmentStrings fails, the original unexpanded string is returned.
            expandedEnvString = Environment.ExpandEnvironmentVariables(envString);
            // Always returns true. After the ntdll path fails, the fallback expands against the
            // current process environment, not the block in env, and returns the text unexpanded
            // if it cannot expand it.
            return true;
        }

        /// <summary>Converts an environment block to WOW64.</summary>
        public bool Amd64EnvironmentBlockToWow64(ref IntPtr environment)
        {
            UnicodeString wow64VarName = default, nativeVarName = default;
            // Each tuple names the native variable to overwrite, the source of its new value, and
            // whether that source is a variable to read (true) or literal text (false). So
            // ProgramFiles takes the value of ProgramFiles(x86), while PROCESSOR_ARCHITECTURE is
            // set to the literal "x86".
            foreach ((string nativeVar, string wow64Var, var overrideNative) in new[] { ("ProgramFiles", "ProgramFiles(x86)", true), ("CommonProgramFiles", "CommonProgramFiles(x86)", true), ("PROCESSOR_ARCHITECTURE", "x86", false) })
            {
                // A fresh buffer is made each pass because the read or initialization below fills
                // it with the value written into the block.
                var wow64 = new UnicodeString(260);

                ntdllWrapper.RtlInitUnicodeString(wow64Var, ref wow64VarName);
                ntdllWrapper.RtlInitUnicodeString(nativeVar, ref nativeVarName);

                int status;
                if (overrideNative)
                {
                    status = ntdllWrapper.RtlQueryEnvironmentVariable_U(environment, wow64VarName, wow64);
                    if (!ErrorCodes.IsNTSuccess(status))
                    {
                        Logger.TraceSource.Error($"Failed to read the environment variable {wow64Var}: {status}");
                        // Returning here leaves variables already rewritten in earlier passes
                        // changed in the block.
                        return false;
                    }
                }
                else
                {
                    // For literal entries, the text held in wow64Var becomes the value rather than
                    // a variable name to look up.
                    ntdllWrapper.RtlInitUnicodeString(wow64Var, ref wow64);
                }

                // environment is passed by reference because setting a variable can give back a
                // different block pointer, which the caller then receives.
                status = ntdllWrapper.RtlSetEnvironmentVariable(ref environment, nativeVarName, wow64);
                if (!ErrorCodes.IsNTSuccess(status))
                {
                    Logger.TraceSource.Error($"Failed to set the environment variable {nativeVar}: {status}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>Gets the specified product from an installed product set with a specified upgrade code.</summary>
        public bool GetMsiRelatedProduct(string upgradeCode, int productIndex, out string relatedProduct)
            => Msi.EnumRelatedProducts(upgradeCode, productIndex, out relatedProduct);

        /// <summary>Gets the version of a specified product, by using the product code, for the current user within the context of the calling application. Note that this API may not achieve
        /// the expected result on WIC (Windows Installer Client) version 4.0 or below.</summary>
        public bool GetMsiProductVersion(string productCode, out Version productVersion, out bool isInstalled)
        {
            productVersion = null;
            isInstalled = false;
            try
            {
                // Three outcomes: not found gives false with isInstalled false; found with an
                // unparsable version gives false with isInstalled true; found and parsed gives
                // true with productVersion set.
                if (Msi.GetMsiProductVersion(productCode, out var version))
                {
                    isInstalled = true;
                    // isInstalled stays true on a parse failure, so callers can tell a malformed
                    // version from an absent product.
                    if (!VersionConverter.TryParse(version, out productVersion))
                    {
                        Logger.TraceSource.Error($"ProductCode: {productCode}, ProductVersion: {version} parsing failed.");
                        return false;
                    }

                    Logger.TraceSource.Verbose($"ProductCode: {productCode}, ProductVersion: {productVersion}");
                    return true;
                }

                Logger.TraceSource.Information($"Couldn't find MSI product {productCode}");
                return false;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>Copies the specified registry key, along with its values and subkeys, to the specified destination.</summary>
        public bool RegistryCopyTree(RegistryKey source, string sourceKeyName, RegistryKey destination, string destinationKeyName)
        {
            // This overload first builds the registry security with false as its argument, and
            // refuses to copy if that fails.
            if (!accessControl.GetRegistrySecurity(false, out var sa))
            {
                Logger.TraceSource.Error("GetSecurityAttributes failed");
                return false;
            }

            return RegistryCopyTree(source, sourceKeyName, destination, destinationKeyName, sa);
        }

        /// <summary>Copies the specified registry key, along with its values and subkeys, to the specified destination.</summary>
        public bool RegistryCopyTree(RegistryKey source, string sourceKeyName, RegistryKey destination, string destinationKeyName, RegistrySecurity sa)
        {
            // The copy itself and its result come entirely from the advapi32 wrapper, with sa
            // passed through as given.
            return advApi32Wrapper.RegistryCopyTree(source, sourceKeyName, destination, destinationKeyName, sa);
        }

        /// <summary>Check if the update is installed on the system using Windows Update Agent API.</summary>
        /// <param name="kbNumber">The KB number for the update you want to check. Ex: "KB123456"</param>
        /// <param name="minVersion">(Optional) The minimum version of the file</param>
        public bool IsUpdateInstalled(string kbNumber, string minVersion)
        {
            // The KB lookup and the optional minimum file-version check are both handled by the
            // injected update query, whose result is returned unchanged.
            return windowsUpdateQuery.QueryUpdate(kbNumber, minVersion);
        }
    }
}
