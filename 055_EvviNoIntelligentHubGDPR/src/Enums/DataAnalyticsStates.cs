namespace EvviNo.IntelligentHub.GDPR.Enums
{
    /// <summary>
    /// Disabled is the default value, which an unset enum value reads as.
    /// </summary>
    public enum DataAnalyticsStates
    {
        Disabled,
        Enabled
    };
}
