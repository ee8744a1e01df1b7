/*
 * Holds the string constants used to build Unified Write Filter SyncML commands: data key names, a
 * drive-letter regex and format templates with numbered placeholders. Set and delete templates
 * target the NextSession node, and GenericCurrentXml targets CurrentSession. RestartXml issues an
 * Exec on RestartSystem.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    public static class UnifiedWriteFilterConstants
    {
        #region [ Public Constants ]
        public const string NotConfigured = "-1";
        /// <summary>
        /// Anchored only at the start, so "C:" and "d:\Data" both match, while "CD:" and "\\C:" do
        /// not.
        /// </summary>
        public const string Pattern = "^[a-zA-Z]:";
        public const string TrueString = "1";
        public const string UseCommonFilePathExclusions = "UseCommonFilePathExclusions";
        public const string UseCommonRegistryExclusions = "UseCommonRegistryExclusions";
        /// <summary>
        /// Holds the same text as VolumeToProtect below.
        /// </summary>
        public const string VolumeKeyFinder = "VolumeToProtect";
        public const string WriteFilter = "WriteFilter";
        #endregion

        #region [ Data Keys ]
        public const string VolumeToProtect = "VolumeToProtect";
        public const string WriteFilterType = "WriteFilterType";
        public const string OverlaySize = "OverlaySize";
        public const string OverlayWarningThreshold = "OverlayWarningThreshold";
        public const string OverlayCriticalThreshold = "OverlayCriticalThreshold";
        public const string PersistTerminalServicesLicensing = "PersistTerminalServicesLicensing";
        public const string PersistDomainMembership = "PersistDomainMembership";
        public const string ServicingMode = "ServicingMode";
        public const string RegistryExclusions = "RegistryExclusions";
        public const string FilePathExclusions = "FilePathExclusions";
        public const string CommonRegistryExclusions = "CommonRegistryExclusions";
        public const string CommonFilePathExclusions = "CommonFilePathExclusions";
        #endregion

        #region [ SyncML Templates ]
        /// <summary>
        /// {0} is the command element, used as both the opening and closing tag; {1} is CmdID, {2}
        /// the node under CurrentSession, {3} the metinf format and {4} the data; e.g. "Replace",
        /// 5, "OverlaySize", "int", "1024" targets
        /// ./Vendor/MSFT/UnifiedWriteFilter/CurrentSession/OverlaySize.
        /// </summary>
        public const string GenericCurrentXml = "<{0}><CmdID>{1}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/CurrentSession/{2}</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">{3}</Format><Type>text/plain</Type></Meta><Data>{4}</Data></Item></{0}>";
        public const string GenericNextSessionXml = "<{0}><CmdID>{1}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{2}</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">{3}</Format><Type>text/plain</Type></Meta><Data>{4}</Data></Item></{0}>";
        /// <summary>
        /// Format is fixed to chr and Data to True, so only the element, CmdID and registry path
        /// vary.
        /// </summary>
        public const string GenericNextSessionExcludedRegistryEntryXml = "<{0}><CmdID>{1}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{2}</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{0}>";
        /// <summary>
        /// Carries no Meta or Data.
        /// </summary>
        public const string GenericNextSessionDeleteXml = "<{0}><CmdID>{1}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{2}</LocURI></Target></Item></{0}>";
        /// <summary>
        /// The element is hardcoded as Delete, so the placeholders shift: {0} is CmdID and {1} the
        /// registry entry.
        /// </summary>
        public const string GenericNextSessionExcludedRegistryEntryDeleteXml = "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{1}</LocURI></Target></Item></Delete>";
        /// <summary>
        /// {2} is the volume name and {3} the excluded path beneath it.
        /// </summary>
        public const string GenericNextSessionExclusionPathEntryXml = "<{0}><CmdID>{1}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{2}/Exclusions/{3}</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{0}>";
        public const string GenericNextSessionExclusionPathEntryDeleteXml = "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{1}/Exclusions/{2}</LocURI></Target></Item></Delete>";
        public const string RestartXml = "<Exec><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/RestartSystem</LocURI></Target></Item></Exec>";
        #endregion
    }
}
