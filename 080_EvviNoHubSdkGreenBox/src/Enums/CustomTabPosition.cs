namespace EvviNo.Hub.Sdk.GreenBox.Enums
{
    /// <summary>
    /// Gets or sets the custom tab position from tenant customization cookie.
    /// </summary>
    public enum CustomTabPosition { LEFT, RIGHT }
}
