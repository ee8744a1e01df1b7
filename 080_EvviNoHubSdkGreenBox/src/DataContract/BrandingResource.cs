/*
 * Models a branding payload as a root object that nests sections for the navigation bar, body,
 * dark mode, tab bar and browser tab bar. Newtonsoft.Json fills each section from the key named in
 * its JsonProperty. Every class here implements IHttpResource. Colors are plain strings and are
 * not checked for format here. A section whose key is absent stays null on the root, so callers
 * must check for null before they read it.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class BrandingResource : IHttpResource
    {
        [JsonProperty("companyLogo")]
        public string CompanyLogo { get; set; }

        [JsonProperty("navigationBar")]
        public NavigationBar NavigationBar { get; set; }

        [JsonProperty("body")]
        public Body Body { get; set; }

        [JsonProperty("darkModeBranding")]
        public DarkModeBranding DarkModeBranding { get; set; }

        [JsonProperty("tabBar")]
        public TabBar TabBar { get; set; }

        [JsonProperty("browserTabBar")]
        public BrowserTabBar BrowserTabBar { get; set; }

        /// <summary>
        /// Customized is a non-nullable bool, so a missing key gives false.
        /// </summary>
        [JsonProperty("customized")]
        public bool Customized { get; set; }
    }

    public class NavigationBar : IHttpResource
    {
        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }

        [JsonProperty("typeAndIconColor")]
        public string TypeAndIconColor { get; set; }
    }

    /// <summary>
    /// DefaultBodyBranding is a bool while UseBackgroundImage is typed as string. Changing either
    /// type changes the JSON value shape the reader accepts.
    /// </summary>
    public class Body : IHttpResource
    {
        [JsonProperty("interactiveColor")]
        public string InteractiveColor { get; set; }
        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }
        [JsonProperty("defaultBodyBranding")]
        public bool DefaultBodyBranding { get; set; }
        [JsonProperty("typeAndIconColor")]
        public string TypeAndIconColor { get; set; }
        [JsonProperty("useBackgroundImage")]
        public string UseBackgroundImage { get; set; }
    }

    /// <summary>
    /// Mirrors part of Body for dark mode and adds its own company logo. It shares no instance with
    /// Body or with the root logo.
    /// </summary>
    public class DarkModeBranding : IHttpResource
    {
        [JsonProperty("companyLogo")]
        public string CompanyLogo { get; set; }

        [JsonProperty("interactiveColor")]
        public string InteractiveColor { get; set; }

        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }
        [JsonProperty("typeAndIconColor")]
        public string TypeAndIconColor { get; set; }

        [JsonProperty("useBackgroundImage")]
        public string UseBackgroundImage { get; set; }
    }

    /// <summary>
    /// Both flags are non-nullable bools and default to false when their keys are absent.
    /// TypeAndIconColor then stays null.
    /// </summary>
    public class TabBar : IHttpResource
    {
        [JsonProperty("useNavigationBarTypeAndIconColor")]
        public bool UseNavigationBarTypeAndIconColor { get; set; }

        [JsonProperty("useNavigationBarTypeAndIconColorForDesktop")]
        public bool UseNavigationBarTypeAndIconColorForDesktop { get; set; }

        [JsonProperty("typeAndIconColor")]
        public string TypeAndIconColor { get; set; }
    }

    /// <summary>
    /// Holds the names for the browser tab, read from companyName and productName.
    /// </summary>
    public class BrowserTabBar : IHttpResource
    {
        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("productName")]
        public string ProductName { get; set; }
    }
}
