/*
 * Pairs enable and disable choices for recommended updates and Microsoft Update, numbered 1 to 4.
 */
namespace VELVEREN.Windows.SystemAndSecurity.WindowsUpdate
{
    public enum WindowsUpdateSettingsOptions
    {
        EnableRecomendedUpdates = 1,
        EnableMicrosoftUpdate = 2,
        DisableRecomendedUpdates = 3,
        DisableMicrosoftUpdate = 4,
    }
}
