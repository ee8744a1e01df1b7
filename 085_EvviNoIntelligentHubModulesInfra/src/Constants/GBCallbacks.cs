/*
 * Strings for client callbacks: action values, callback URIs under one custom scheme, query
 * parameter names, and codes kept as digit strings. Some values repeat under different members,
 * for example url.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class GBCallbacks
{
    public const string ClientAction = "action";

    /// <summary>
    /// Equals LogoutCallBack followed by a code query parameter whose value is the same string as
    /// RefreshAccessToken.
    /// </summary>
    public const string UserInitiatedLogout = "awjade://logout?code=1";
    public const string ServerInitiatedLogout = "";
    public const string ViewAboutPage = "ABOUT";
    public const string InitiateMdmEnrollment = "MDM_ENROLL";
    public const string InitiateContainerEnrollment = "CONTAINER_ENROLL";
    public const string Open = "OPEN";
    public const string InitiateMdmUnEnrollment = "MDM_UNENROLL";
    public const string LaunchNativeNotificationTray = "LAUNCH_NATIVE_NOTIFICATION_TRAY";
    /// <summary>
    /// A Windows device enrollment URI that requests MDM mode through its query.
    /// </summary>
    public const string MdmEnrollmentSchemeUrl = "ms-device-enrollment:?mode=mdm";

    /// <summary>
    /// Code names a query parameter. The four constants after it are the digits 0 to 3 kept as
    /// strings, so compare them as text, not numbers.
    /// </summary>
    public const string Code = "code";
    public const string ShowLogoutWarningPrompt = "0";
    public const string RefreshAccessToken = "1";
    public const string RegisteredUserConflict = "2";
    public const string ForcedLogout = "3";
    public const string Redirect = "REDIRECT";
    public const string AboutCallBack = "awjade://about";


    /// <summary>
    /// LogoutCallBack and RedirectCallBack share the custom scheme used by AboutCallBack and
    /// Notify.
    /// </summary>
    public const string LogoutCallBack = "awjade://logout";
    public const string RedirectCallBack = "awjade://redirect";

    public const string Notify = "awjade://notify";
    public const string AppType = "appType";
    public const string Fallback = "fallback";
    /// <summary>
    /// LaunchUri and LaunchUrl differ by one letter, uri versus url, so a wrong pick fails to
    /// match.
    /// </summary>
    public const string LaunchUri = "uri";
    public const string LaunchUrl = "url";
    public const string Type = "type";
    public const string NativeClientUri = "nativeClientUri";
    public const string NotifyLogout = "logout";


    public const string AppDetails = "APP_DETAILS";
    public const string AppId = "appId";

    public const string SyncFavoriteAppItem = "FAVORITE_SYNC_APP_ITEM";
    public const string SyncFavoriteFavoriteItem = "FAVORITE_SYNC_FAVORITE_ITEM";

    public const string AddToFavoritesClick = "GO_TO_APPS";


    public const string OpenAttachment = "OPEN_ATTACHMENT";
    /// <summary>
    /// Has the same value as LaunchUrl, so the two names cannot be told apart by their value.
    /// </summary>
    public const string AttachmentUrl = "url";
    public const string AttachmentContent = "content";
    public const string AttachmentFileName = "name";
}
