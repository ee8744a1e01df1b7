namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Mimics the appx processor architectures as described below 
    /// http://msdn.microsoft.com/en-us/library/windows/apps/hh454803%28v=vs.110%29.aspx
    /// Values are based on the PROCESSOR_ARCHITECTURE_XXX enum values
    /// See http://msdn.microsoft.com/en-us/library/windows/apps/ms724958%28v=vs.85%29.aspx 
    /// </summary>
    public enum Windows8ProcessorArchitecture
    {
        /// <summary>
        /// Unknown architecture specified
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// X86/I386 processor architecture
        /// </summary>
        X86 = 0,

        /// <summary>
        /// ARM processor architecture
        /// </summary>
        ARM = 5,

        /// <summary>
        /// X64/AMD64 processor architecture
        /// </summary>
        X64 = 9,

        /// <summary>
        /// ARM64 processor architecture
        /// </summary>
        /// * Windows OS 8.1 or above is needed
        ARM64 = 12,

        /// <summary>
        /// Neutral architecture: Valid for any processor 
        /// </summary>
        /// <remarks>
        /// Neutral was introduced in Windows OS 8.1.
        /// http://msdn.microsoft.com/en-us/library/windows/apps/jj657979.aspx
        /// </remarks>
        Neutral = 999
    }

    /// <summary>
    /// Constants for string values of processorArchitecture used in <Architecture> node of win8 manifest files
    /// </summary>
    public static class WindowsProcessorArchitectureConstants
    {
        /// <summary>
        /// Lowercase strings as written in manifest Architecture nodes; ARM64 has no string
        /// constant here.
        /// </summary>
        public const string X64_PROCESSOR_ARCHITECTURE = "x64";
        public const string X86_PROCESSOR_ARCHITECTURE = "x86";
        public const string ARM_PROCESSOR_ARCHITECTURE = "arm";
        public const string NEUTRAL_PROCESSOR_ARCHITECTURE = "neutral";
    }
}
