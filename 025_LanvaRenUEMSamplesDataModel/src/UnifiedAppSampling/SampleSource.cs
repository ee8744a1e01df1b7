namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling
{
    /// <summary>
    /// Defines Sample Source to differentiate between samples that have been sent to
    /// endpoint analytics from LanvaRen Device Agent or an MDM Service.
    /// </summary>
    public enum SampleSource
    {
        /// <summary>
        /// SAMPLE_SOURCE_UNKNOWN
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("SAMPLE_SOURCE_UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Zero stays Unknown so an unset field is not mistaken for Mdm; wire numbers and names
        /// here must stay fixed once samples are being sent.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("MDM")]
        Mdm = 1,
        [global::Google.Protobuf.Reflection.OriginalName("LANVAREN_WINDOWS_PROTECTION_AGENT")]
        LanvarenWindowsProtectionAgent = 2,
        [global::Google.Protobuf.Reflection.OriginalName("WINDOWS_APP_DEPLOYMENT")]
        WindowsAppDeployment = 3,
        [global::Google.Protobuf.Reflection.OriginalName("MAC_OS_MUNKI")]
        MacOsMunki = 4,
        /// <summary>
        /// Highest value shown is 5; new sources take the next number, and consumers need a
        /// fallback for values they do not recognise.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("BEACON")]
        Beacon = 5,
        // The SFD details sample reports it (next free number: the code does not settle one).
        SampleSourceAgentCollected = 6,
        // The unified app list sample (next free number: the code does not settle one).
        UnifiedApplist = 7,
    }
}
