/*
 * Holds the string names used when reading or writing the policy XML. Each is a public constant,
 * so callers can reference it without creating an instance.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public class DcuV31XmlConstants
    {
        #region Policy XML
        /// <summary>
        /// nameof yields the identifier itself, so each such constant's value equals its name; for
        /// example, Configuration is "Configuration". Renaming a constant therefore changes the
        /// string written or matched in the XML.
        /// </summary>
        public const string Configuration = nameof(Configuration);

        public const string Settings = nameof(Settings);
        public const string AppCode = nameof(AppCode);
        public const string Classic = nameof(Classic);

        public const string InstallPath = nameof(InstallPath);
        public const string AppExeName = nameof(AppExeName);
        /// <summary>
        /// This is the only constant here whose value is a literal rather than its own name. A
        /// rename leaves its value unchanged.
        /// </summary>
        public const string DellCommandUpdateExe = "DellCommandUpdate.exe";

        public const string Group = nameof(Group);
        public const string Name = nameof(Name);
        public const string Property = nameof(Property);
        public const string Value = nameof(Value);

        public const string General = nameof(General);
        public const string CatalogsPath = nameof(CatalogsPath);
        public const string CustomCatalogPaths = nameof(CustomCatalogPaths);
        public const string ValueList = nameof(ValueList);
        public const string Schedule = nameof(Schedule);
        /// <summary>
        /// ScheduleMode sits alongside the names of its options: ManualUpdates, Weekly with
        /// DayOfWeek, Monthly with DayOfMonth, and AutomationMode with RebootWait.
        /// </summary>
        public const string ScheduleMode = nameof(ScheduleMode);
        public const string ManualUpdates = nameof(ManualUpdates);
        public const string Weekly = nameof(Weekly);
        public const string DayOfWeek = nameof(DayOfWeek);
        public const string Monthly = nameof(Monthly);
        public const string DayOfMonth = nameof(DayOfMonth);
        public const string AutomationMode = nameof(AutomationMode);
        public const string RebootWait = nameof(RebootWait);

        public const string UpdateFilter = nameof(UpdateFilter);

        /// <summary>
        /// These three names head the filter groups whose Is...Selected flags follow below.
        /// </summary>
        public const string RecommendedLevel = nameof(RecommendedLevel);
        public const string UpdateType = nameof(UpdateType);
        public const string DeviceCategory = nameof(DeviceCategory);

        /// <summary>
        /// The flags come in three sets. One set covers recommendation levels, the next covers
        /// update types, and the last covers device categories, each with its own "Other" entry.
        /// </summary>
        public const string IsOptionalUpdatesSelected = nameof(IsOptionalUpdatesSelected);
        public const string IsRecommendedUpdatesSelected = nameof(IsRecommendedUpdatesSelected);
        public const string IsCriticalUpdatesSelected = nameof(IsCriticalUpdatesSelected);

        public const string IsDriverSelected = nameof(IsDriverSelected);
        public const string IsApplicationSelected = nameof(IsApplicationSelected);
        public const string IsBiosSelected = nameof(IsBiosSelected);
        public const string IsFirmwareSelected = nameof(IsFirmwareSelected);
        public const string IsUtilitySelected = nameof(IsUtilitySelected);
        public const string IsUpdateTypeOtherSelected = nameof(IsUpdateTypeOtherSelected);

        public const string IsAudioSelected = nameof(IsAudioSelected);
        public const string IsChipsetSelected = nameof(IsChipsetSelected);
        public const string IsInputSelected = nameof(IsInputSelected);
        public const string IsNetworkSelected = nameof(IsNetworkSelected);
        public const string IsStorageSelected = nameof(IsStorageSelected);
        public const string IsVideoSelected = nameof(IsVideoSelected);
        public const string IsDeviceCategoryOtherSelected = nameof(IsDeviceCategoryOtherSelected);

        /// <summary>
        /// Time, Reboot and Notify sit between the filter flags and the advanced options.
        /// </summary>
        public const string Time = nameof(Time);
        public const string Reboot = nameof(Reboot);
        public const string Notify = nameof(Notify);

        /// <summary>
        /// Names for the advanced options: driver restore, proxy settings and proxy authentication.
        /// </summary>
        public const string AdvancedDriverRestore = nameof(AdvancedDriverRestore);
        public const string CustomProxySettings = nameof(CustomProxySettings);
        public const string ProxyAuthentication = nameof(ProxyAuthentication);
        #endregion Policy XML
    }
}
