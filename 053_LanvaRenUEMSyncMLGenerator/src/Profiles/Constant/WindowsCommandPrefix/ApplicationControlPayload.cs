namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant.WindowsCommandPrefix
{
    /// <summary>
    /// Declaration of mandatory Windows SyncML payload command prefix which is mandatory for executing SyncML commands on Windows platform.
    /// </summary>
    public static class ApplicationControlPayload
    {
        /// <summary>
        /// Location URI of Policy for AppLocker Group
        /// </summary>
        public const string AppLockerGroupPolicyLocUri = @"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{0}/{1}/Policy";

        /// <summary>
        /// Location URI of Id for AppLocker Group
        /// </summary>
        public const string AppLockerGroupTypeLocUri = @"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{0}/{1}";

        /// <summary>
        /// Location URI of Group for AppLocker Group
        /// </summary>
        public const string AppLockerGroupLocUri = @"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{0}";
    }
}
