/*
 * Extension methods for WebView2: one applies fixed settings to a CoreWebView2, turning off zoom
 * and the default context menus and turning on dev tools, and the other pauses media, stops,
 * detaches and disposes a WebView2. The unload method returns null on success and the original
 * reference when any step throws.
 */
using Microsoft.UI.Xaml.Controls;

using Microsoft.Web.WebView2.Core;

namespace EvviNo.IntelligentHub.App.WinUI.Extensions
{
    /// <summary>
    /// Webview2 extensions to dispose banner webview
    /// </summary>
    public static class Webview2Extensions
    {
        /// <summary>
        /// Method to apply webview settings
        /// </summary>
        /// <param name="coreWebView2"></param>
        public static void ApplyGobalSettiings(this CoreWebView2 coreWebView2)
        {
            // A null core returns without changing anything.
            if (coreWebView2 is null)
            {
                return;
            }

            coreWebView2.Settings.IsPinchZoomEnabled = false;
            coreWebView2.Settings.IsZoomControlEnabled = false;
            coreWebView2.Settings.AreDevToolsEnabled = true;
            coreWebView2.Settings.AreDefaultContextMenusEnabled = false;
        }
            #region UnloadWebView

            /// <summary>
            /// Unloads WebView and disposes 
            /// </summary>
        public static WebView2 UnloadBannerWebView(this WebView2 bannerWebView)
        {
            if (bannerWebView is not null)
            {
                // Any exception from these steps is swallowed and the assignment to null is
                // skipped, so a non-null result means the unload did not finish.
                try
                {
                    // Stop any media playback
                    if (bannerWebView.CoreWebView2 is not null)
                    {
                        // The script call is not awaited, so pausing may still be pending when
                        // Stop and the dispose below run.
                        _ = bannerWebView.CoreWebView2.ExecuteScriptAsync("document.querySelectorAll('video,audio').forEach(m => m.pause());");
                        bannerWebView.CoreWebView2.Stop();
                    }

                    // Remove navigation handler & source
                    bannerWebView.Source = null!;

                    // Dispose explicitly
                    (bannerWebView as IDisposable)?.Dispose();
                    // This clears only the local parameter; callers drop their own reference by
                    // assigning the returned value.
                    bannerWebView = null;
                }
                catch
                {
                }
            }
            // Null input comes straight back as null.
            return bannerWebView;
        }
        #endregion
    }
}
