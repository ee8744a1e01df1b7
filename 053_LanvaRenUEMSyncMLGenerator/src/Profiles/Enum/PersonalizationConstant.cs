namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// Not-configured values of the personalization settings: 0 for blob ids and for the
    /// image, layout, app list and start size settings.
    /// </summary>
    public enum PersonalizationConstant
    {
        BlobIdNotConfigured = 0,
        DefaultWhenSettingIsNotConfigured = 0
    }

    /// <summary>
    /// -1 marks an integer Start policy as not configured, so 0 is a real value that is sent.
    /// </summary>
    public enum DefaultValueToCompareWithConfiguredValue
    {
        DefaultValue = -1
    }

    public enum DisableContextMenus
    {
        NotConfigured = -1
    }

    /// <summary>
    /// The HideAppList payload value.
    /// </summary>
    public enum HideAppList
    {
        NotConfigured = 0,
        Enabled = 1
    }

    /// <summary>
    /// Values sent to the Start/HideAppList node: hide the list, also disable the Show app list
    /// setting, or also remove the All apps button.
    /// </summary>
    public enum AppList
    {
        NotConfigured = 1,
        AppListDisabled = 2,
        RemoveAllAppsButtonEnabled = 3
    }
}
