namespace EvviNo.IntelligentHub.GDPR.Enums
{
    /// <summary>
    /// Disabled is the default value, which an unset enum value reads as.
    /// </summary>
    public enum DataAnalyticsStates
    {
        Disabled,
        Enabled,
        // The data analytics page's answers: agreeing enables the sharing, "not now" leaves it off.
        Optin = Enabled,
        NotNow = Disabled
    };
}
