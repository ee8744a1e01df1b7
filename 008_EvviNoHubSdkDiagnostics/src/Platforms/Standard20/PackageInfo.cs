/*
 * Describes the running application for the .NET Standard 2.0 platform: its name and architecture
 * are read live from the runtime on each access, and every other field is a plain string the
 * caller sets.
 */
using System;
using EvviNo.Hub.Sdk.Diagnostics;

namespace EvviNo.Hub.Sdk.Diagnostics.Platforms.Standard20
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class PackageInfo : IPackageInfo
    {
        public string ApplicationName { get => AppDomain.CurrentDomain.FriendlyName; }
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// This follows the operating system's bitness, not the process's, so a 32-bit process on a
        /// 64-bit OS reports "X64".
        /// </summary>
        public string Architecture { get => Environment.Is64BitOperatingSystem ? "X64" : "X86"; }
        public string FamilyName { get; set; }
        public string FullName { get; set; }
        public string IsFramework { get; set; }
        public string PackageId { get; set; }
        public string Publisher { get; set; }
        public string PublisherId { get; set; }
        public string ResourceId { get; set; }
    }
}
