/*
 * Holds branding links read from a JSON object, one string property per hyphenated key, and turns
 * them into a map of Uri values keyed by C# property name. Deserialization matches on the
 * JsonProperty keys only, so property names matter solely as GetAllLinks keys. Keys come in
 * families. There are three desktop logos, each with a "-download" twin. Then come seven
 * windows-app families (applist, desktopicon, largetile, mediumtile, smalltile, taskbar,
 * widetile), each with one base key plus sf100, sf125, sf200 and sf400 keys, and each of those has
 * a "-download" twin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    [ExcludeFromCodeCoverage]
    public class WindowsAppDownloadLinks
    {
        /// <summary>
        /// Stays null when the key is missing from the JSON; GetAllLinks then builds its Uri from
        /// an empty string instead.
        /// </summary>
        [JsonProperty("hw-branding-desktop-bootup-screen-logo")]
        public string hwbrandingdesktopbootupscreenlogo { get; set; }

        /// <summary>
        /// The "-download" twin is a separate key, and nothing here ties it to its base entry, so
        /// either may be filled while the other stays null.
        /// </summary>
        [JsonProperty("hw-branding-desktop-bootup-screen-logo-download")]
        public string hwbrandingdesktopbootupscreenlogodownload { get; set; }

        /// <summary>
        /// Property names are the JSON keys with hyphens dropped; GetAllLinks keys come from these
        /// names, so renaming one changes the map key but not the JSON binding.
        /// </summary>
        [JsonProperty("hw-branding-desktop-start-screen-logo")]
        public string hwbrandingdesktopstartscreenlogo { get; set; }

        [JsonProperty("hw-branding-desktop-start-screen-logo-download")]
        public string hwbrandingdesktopstartscreenlogodownload { get; set; }

        /// <summary>
        /// The three desktop keys, unlike the windows-app families, have no sf variants.
        /// </summary>
        [JsonProperty("hw-branding-desktop-welcome-screen-company-logo")]
        public string hwbrandingdesktopwelcomescreencompanylogo { get; set; }

        [JsonProperty("hw-branding-desktop-welcome-screen-company-logo-download")]
        public string hwbrandingdesktopwelcomescreencompanylogodownload { get; set; }

        /// <summary>
        /// Base key of the applist family, the only one of its nine keys without an sf segment or a
        /// "-download" twin.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-applist")]
        public string hwbrandingwindowsappapplist { get; set; }

        /// <summary>
        /// The key segment "-sf-sf100" becomes "sfsf100" in the name, so the doubled token is
        /// expected and a search for "sf100" finds both the plain and the download property.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-applist-sf-sf100")]
        public string hwbrandingwindowsappapplistsfsf100 { get; set; }

        [JsonProperty("hw-branding-windows-app-applist-sf-sf100-download")]
        public string hwbrandingwindowsappapplistsfsf100download { get; set; }

        [JsonProperty("hw-branding-windows-app-applist-sf-sf125")]
        public string hwbrandingwindowsappapplistsfsf125 { get; set; }

        [JsonProperty("hw-branding-windows-app-applist-sf-sf125-download")]
        public string hwbrandingwindowsappapplistsfsf125download { get; set; }

        [JsonProperty("hw-branding-windows-app-applist-sf-sf200")]
        public string hwbrandingwindowsappapplistsfsf200 { get; set; }

        [JsonProperty("hw-branding-windows-app-applist-sf-sf200-download")]
        public string hwbrandingwindowsappapplistsfsf200download { get; set; }

        [JsonProperty("hw-branding-windows-app-applist-sf-sf400")]
        public string hwbrandingwindowsappapplistsfsf400 { get; set; }

        [JsonProperty("hw-branding-windows-app-applist-sf-sf400-download")]
        public string hwbrandingwindowsappapplistsfsf400download { get; set; }

        /// <summary>
        /// The desktopicon family repeats the applist layout exactly, with desktopicon in place of
        /// applist.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-desktopicon")]
        public string hwbrandingwindowsappdesktopicon { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf100")]
        public string hwbrandingwindowsappdesktopiconsfsf100 { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf100-download")]
        public string hwbrandingwindowsappdesktopiconsfsf100download { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf125")]
        public string hwbrandingwindowsappdesktopiconsfsf125 { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf125-download")]
        public string hwbrandingwindowsappdesktopiconsfsf125download { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf200")]
        public string hwbrandingwindowsappdesktopiconsfsf200 { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf200-download")]
        public string hwbrandingwindowsappdesktopiconsfsf200download { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf400")]
        public string hwbrandingwindowsappdesktopiconsfsf400 { get; set; }

        [JsonProperty("hw-branding-windows-app-desktopicon-sf-sf400-download")]
        public string hwbrandingwindowsappdesktopiconsfsf400download { get; set; }

        /// <summary>
        /// The largetile family has the same nine-key layout; GetAllLinks yields nine entries for
        /// it, from hwbrandingwindowsapplargetile through
        /// hwbrandingwindowsapplargetilesfsf400download.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-largetile")]
        public string hwbrandingwindowsapplargetile { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf100")]
        public string hwbrandingwindowsapplargetilesfsf100 { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf100-download")]
        public string hwbrandingwindowsapplargetilesfsf100download { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf125")]
        public string hwbrandingwindowsapplargetilesfsf125 { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf125-download")]
        public string hwbrandingwindowsapplargetilesfsf125download { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf200")]
        public string hwbrandingwindowsapplargetilesfsf200 { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf200-download")]
        public string hwbrandingwindowsapplargetilesfsf200download { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf400")]
        public string hwbrandingwindowsapplargetilesfsf400 { get; set; }

        [JsonProperty("hw-branding-windows-app-largetile-sf-sf400-download")]
        public string hwbrandingwindowsapplargetilesfsf400download { get; set; }

        /// <summary>
        /// The mediumtile family also has nine keys.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-mediumtile")]
        public string hwbrandingwindowsappmediumtile { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf100")]
        public string hwbrandingwindowsappmediumtilesfsf100 { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf100-download")]
        public string hwbrandingwindowsappmediumtilesfsf100download { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf125")]
        public string hwbrandingwindowsappmediumtilesfsf125 { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf125-download")]
        public string hwbrandingwindowsappmediumtilesfsf125download { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf200")]
        public string hwbrandingwindowsappmediumtilesfsf200 { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf200-download")]
        public string hwbrandingwindowsappmediumtilesfsf200download { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf400")]
        public string hwbrandingwindowsappmediumtilesfsf400 { get; set; }

        [JsonProperty("hw-branding-windows-app-mediumtile-sf-sf400-download")]
        public string hwbrandingwindowsappmediumtilesfsf400download { get; set; }

        /// <summary>
        /// The smalltile family follows the same nine-key pattern as the other tile families.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-smalltile")]
        public string hwbrandingwindowsappsmalltile { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf100")]
        public string hwbrandingwindowsappsmalltilesfsf100 { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf100-download")]
        public string hwbrandingwindowsappsmalltilesfsf100download { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf125")]
        public string hwbrandingwindowsappsmalltilesfsf125 { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf125-download")]
        public string hwbrandingwindowsappsmalltilesfsf125download { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf200")]
        public string hwbrandingwindowsappsmalltilesfsf200 { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf200-download")]
        public string hwbrandingwindowsappsmalltilesfsf200download { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf400")]
        public string hwbrandingwindowsappsmalltilesfsf400 { get; set; }

        [JsonProperty("hw-branding-windows-app-smalltile-sf-sf400-download")]
        public string hwbrandingwindowsappsmalltilesfsf400download { get; set; }

        /// <summary>
        /// The taskbar family also has nine keys, matching the other windows-app families.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-taskbar")]
        public string hwbrandingwindowsapptaskbar { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf100")]
        public string hwbrandingwindowsapptaskbarsfsf100 { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf100-download")]
        public string hwbrandingwindowsapptaskbarsfsf100download { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf125")]
        public string hwbrandingwindowsapptaskbarsfsf125 { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf125-download")]
        public string hwbrandingwindowsapptaskbarsfsf125download { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf200")]
        public string hwbrandingwindowsapptaskbarsfsf200 { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf200-download")]
        public string hwbrandingwindowsapptaskbarsfsf200download { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf400")]
        public string hwbrandingwindowsapptaskbarsfsf400 { get; set; }

        [JsonProperty("hw-branding-windows-app-taskbar-sf-sf400-download")]
        public string hwbrandingwindowsapptaskbarsfsf400download { get; set; }

        /// <summary>
        /// The widetile family is the last family; its nine keys end the list that GetAllLinks
        /// reflects over.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-widetile")]
        public string hwbrandingwindowsappwidetile { get; set; }

        [JsonProperty("hw-branding-windows-app-widetile-sf-sf100")]
        public string hwbrandingwindowsappwidetilesfsf100 { get; set; }

        [JsonProperty("hw-branding-windows-app-widetile-sf-sf100-download")]
        public string hwbrandingwindowsappwidetilesfsf100download { get; set; }

        [JsonProperty("hw-branding-windows-app-widetile-sf-sf125")]
        public string hwbrandingwindowsappwidetilesfsf125 { get; set; }

        [JsonProperty("hw-branding-windows-app-widetile-sf-sf125-download")]
        public string hwbrandingwindowsappwidetilesfsf125download { get; set; }

        [JsonProperty("hw-branding-windows-app-widetile-sf-sf200")]
        public string hwbrandingwindowsappwidetilesfsf200 { get; set; }

        [JsonProperty("hw-branding-windows-app-widetile-sf-sf200-download")]
        public string hwbrandingwindowsappwidetilesfsf200download { get; set; }

        /// <summary>
        /// Declaration order does not carry into GetAllLinks, since neither reflection nor the
        /// dictionary promises an order, so consumers should look entries up by key.
        /// </summary>
        [JsonProperty("hw-branding-windows-app-widetile-sf-sf400")]
        public string hwbrandingwindowsappwidetilesfsf400 { get; set; }

        [JsonProperty("hw-branding-windows-app-widetile-sf-sf400-download")]
        public string hwbrandingwindowsappwidetilesfsf400download { get; set; }

        /// <summary>
        /// Reflects over the runtime type's declared properties with inherited ones excluded, so on
        /// a derived instance only the derived type's own properties would appear. Here it yields
        /// 69 entries: six desktop links plus seven families of nine. Each value goes through
        /// ToString, a null becomes an empty string before the Uri is built, and RelativeOrAbsolute
        /// lets non-absolute strings in as relative Uris. Any property added to this class joins
        /// the map automatically.
        /// </summary>
        public Dictionary<string, Uri> GetAllLinks() => GetType().GetTypeInfo()
            .DeclaredProperties.ToDictionary(prop => prop.Name,
                prop => new Uri(prop.GetValue(this)?.ToString() ?? string.Empty, UriKind.RelativeOrAbsolute));
    }
}
