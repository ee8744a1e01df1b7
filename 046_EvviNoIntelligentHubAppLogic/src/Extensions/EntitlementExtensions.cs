/*
 * Decides whether an entitlement can be launched natively on this device.
 * GetNativeAppLaunchStatusAsync reads the LaunchCommand and LaunchType entries from the
 * entitlement's MDM info. For a path launch it checks that the command's target file exists on
 * disk. For a URI launch it asks the Windows launcher, through CanLaunchUriAsync, whether the URI
 * has a handler. Every thrown exception, missing entry or unmatched case ends in false.
 */
using System;
using System.Threading.Tasks;
using Windows.System;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Extensions
{
    public static class EntitlementExtensions
    {
        public static async Task<bool> GetNativeAppLaunchStatusAsync(this Entitlement entitlement)
        {
            try
            {
                // A non-null entitlement that is marked not launchable returns false at once. A
                // null entitlement passes this check and reaches the final false.
                if (entitlement != null && !entitlement.IsLaunchable)
                {
                    return false;
                }

                // Both keys must be present before any check runs; if either one is absent, the
                // method falls through to false.
                if (entitlement?.MdmAdditionalInfo != null && 
                    entitlement.MdmAdditionalInfo.TryGetValue("LaunchCommand", out var nativeLaunchCommand) &&
                    entitlement.MdmAdditionalInfo.TryGetValue("LaunchType", out var launchType))
                {
                    // A value that is not a string also counts as empty, because the as cast
                    // yields null.
                    if (string.IsNullOrEmpty(nativeLaunchCommand as string))
                    {
                        return false;
                    }
                    var launchCommand = nativeLaunchCommand as string;
                    // An unparseable or missing launch type falls back to LaunchPath.
                    var nativeAppLaunchType = Enum.TryParse<NativeAppLaunchType>(launchType?.ToString(), out var parsedLaunchType)
                        ? parsedLaunchType
                        : NativeAppLaunchType.LaunchPath;
                    switch (nativeAppLaunchType)
                    {
                        case NativeAppLaunchType.LaunchPath:
                            // Environment variables are expanded before the command is split, so a
                            // command built on %ProgramFiles% resolves to a real path. Only the
                            // first element of the extracted pair is tested for existence; the
                            // arguments are discarded.
                            var (targetFile, _) = Environment.ExpandEnvironmentVariables(launchCommand!)
                                .ExtractFileNameAndArgumentsFromCommand();
                            return System.IO.File.Exists(targetFile);
                        
                        case NativeAppLaunchType.LaunchUri:
                            // An unparseable command fails TryCreate and short-circuits, so the
                            // launcher query only runs for a URI that was built successfully.
                            return Uri.TryCreate(launchCommand, UriKind.RelativeOrAbsolute, out var launchUri) &&
                                   await CanLaunchUriAsync(launchUri).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
            }
            // This return is reached for a null entitlement, for missing MDM keys, for launch
            // types not handled by the switch, and after any swallowed exception.
            return false;
        }

        /// <summary>
        /// Asks Windows whether an app is registered for the URI. Only the status Available counts
        /// as launchable; every other status gives false.
        /// </summary>
        private static async Task<bool> CanLaunchUriAsync(Uri launchUri)
        {
            var launchStatus = await Launcher.QueryUriSupportAsync(launchUri, LaunchQuerySupportType.Uri);
            return launchStatus == LaunchQuerySupportStatus.Available ? true : false;
        }
    }
}
