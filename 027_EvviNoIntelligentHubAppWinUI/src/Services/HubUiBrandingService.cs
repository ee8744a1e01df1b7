/*
 * Applies branding colours by rewriting the Color of shared SolidColorBrush resources in the
 * application's resource dictionary. ApplyBranding reads four branding values by key. For each
 * non-empty value, it converts the hex text to a Color and assigns it to the matching brushes.
 * Because the brush objects themselves change, elements already using those resources pick up the
 * new colour. A missing or non-brush resource leaves its group unchanged, while malformed hex text
 * throws from the conversion and is not caught here.
 */
using System;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// HubUiBrandingService
    /// </summary>
    public class HubUiBrandingService : IHubUiBrandingService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HubUiBrandingService" /> class.
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="brandingService">brandingService</param>
        public HubUiBrandingService(ILogger<HubUiBrandingService> logger, IBrandingService brandingService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
            Validator.ValidateObject(brandingService, nameof(brandingService));
            BrandingService = brandingService;
        }

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger<HubUiBrandingService> Logger { get; }

        /// <summary>
        /// BrandingService
        /// </summary>
        private IBrandingService BrandingService { get; }

        /// <summary>
        /// ApplyBranding
        /// </summary>
        public void ApplyBranding()
        {
            // Fetching all holt colors value overridden if branding value is found
            // In order of colors
            // HubBlue
            // HubDarkBlue
            // HubBlueWithOpacity
            // HubBlueWithOpacityLight
            var interactiveColorHex = BrandingService.GetResourceValue("InteractiveColor");

            // A null or empty value means no override, so the theme's own colours stay.
            if (!string.IsNullOrEmpty(interactiveColorHex))
            {
                // All four brushes must exist as SolidColorBrush; if any one fails the pattern
                // test, none of the four is changed.
                if (Application.Current.Resources["HubBlue"] is SolidColorBrush hubBlue && Application.Current.Resources["HubDarkBlue"] is SolidColorBrush hubDarkBlue && Application.Current.Resources["HubBlueWithOpacity"] is SolidColorBrush hubBlueWithOpacity && Application.Current.Resources["HubBlueWithOpacityLight"] is SolidColorBrush hubBlueWithOpacityLight)
                {
                    // The chained assignment gives all four brushes the same fully opaque colour,
                    // replacing whatever distinct colours the theme gave them.
                    hubBlue.Color = hubDarkBlue.Color = hubBlueWithOpacityLight.Color = hubBlueWithOpacity.Color = this.GetSolidColorBrush(interactiveColorHex);
                }
            }

            // HubTabDefaultBackground
            var backGroundColorHex = BrandingService.GetResourceValue("BackgroundColor");

            if (!string.IsNullOrEmpty(backGroundColorHex))
            {
                // A missing key or a brush of another type skips this override without error.
                if (Application.Current.Resources["HubTabDefaultBackground"] is SolidColorBrush hubTabDefaultBackground)
                {
                    hubTabDefaultBackground.Color = this.GetSolidColorBrush(backGroundColorHex);
                }
            }

            // Nav Bar
            // NavigationViewExpandedPaneBackground
            // NavigationViewDefaultPaneBackground
            var navBarBackgroundHex = BrandingService.GetResourceValue("NavBackgroundColor");

            if (!string.IsNullOrEmpty(navBarBackgroundHex))
            {
                // Both pane brushes must be present as SolidColorBrush for either of them to
                // change.
                if (Application.Current.Resources["NavigationViewExpandedPaneBackground"] is SolidColorBrush navigationViewExpandedPaneBackground && Application.Current.Resources["NavigationViewDefaultPaneBackground"] is SolidColorBrush navigationViewDefaultPaneBackground)
                {
                    navigationViewDefaultPaneBackground.Color = navigationViewExpandedPaneBackground.Color = this.GetSolidColorBrush(navBarBackgroundHex);
                }
            }

            // NavigationViewDefaultPaneForeground
            var navBarForegroundHex = BrandingService.GetResourceValue("NavForegroundColor");

            if (!string.IsNullOrEmpty(navBarForegroundHex))
            {
                if (Application.Current.Resources["NavigationViewDefaultPaneForeground"] is SolidColorBrush navigationViewDefaultPaneForeground)
                {
                    navigationViewDefaultPaneForeground.Color = this.GetSolidColorBrush(navBarForegroundHex);
                }
            }
        }

        /// <summary>
        /// Converts a hex string to a color
        /// </summary>
        /// <param name="hex">hex</param>
        /// <returns>
        /// Returns <see cref="Color"/>
        /// </returns>
        private Color GetSolidColorBrush(string hex)
        {
            // Every '#' is removed, not only a leading one, before the length is checked.
            hex = hex.Replace("#", string.Empty);
            // Alpha is fixed at 255, so every result is fully opaque whatever the input holds.
            byte a = (byte)255;
            byte r;
            byte g;
            byte b;

            // Three-digit shorthand doubles each digit: "F0A" becomes "FF", "00" and "AA", giving
            // r=255, g=0, b=170.
            if (hex.Length == 3)
            {
                string first = hex.Substring(0, 1);
                string second = hex.Substring(1, 1);
                string third = hex.Substring(2, 1);
                r = (byte)Convert.ToUInt32(first + first, 16);
                g = (byte)Convert.ToUInt32(second + second, 16);
                b = (byte)Convert.ToUInt32(third + third, 16);
                return Color.FromArgb(a, r, g, b);
            }
            else
            {
                // Any other length reads the first six characters as pairs: "1A2B3C" gives r=26,
                // g=43, b=60. Characters after the sixth are ignored, text shorter than six
                // characters makes Substring throw ArgumentOutOfRangeException, and non-hex digits
                // make Convert.ToUInt32 throw FormatException.
                r = (byte)Convert.ToUInt32(hex.Substring(0, 2), 16);
                g = (byte)Convert.ToUInt32(hex.Substring(2, 2), 16);
                b = (byte)Convert.ToUInt32(hex.Substring(4, 2), 16);
                return Color.FromArgb(a, r, g, b);
            }
        }
    }
}
