/*
 * Turns a bound value into a SolidColorBrush. A boolean picks one of two fixed colors. A string is
 * looked up in the status table. Any other value gets a neutral default. The theme is read first,
 * and in dark mode the neutral 49,67,81 color becomes 169,182,190, both for table matches and for
 * the default.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using Windows.UI;
using EvviNo.IntelligentHub.App.Logic.Utils;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converts device status to color.
    /// </summary>
    public class DeviceStatusToColorConverter : IValueConverter
    {
        /// <summary>
        /// Keys match exactly, because the default string comparer is ordinal and case-sensitive,
        /// so "enrolled" misses and falls through to the default. The collection initializer calls
        /// Add, so a duplicate key would throw during static initialization.
        /// </summary>
        private static readonly Dictionary<string, Color> statusToColorMap = new Dictionary<string, Color>
            {
                // Status: Enrolled
                { "Enrolled", Color.FromArgb(255, 53, 134, 21) },

                // Status: Registered, EnrollmentInProgress, AppCatalogOnly, PendingAgent
                { "Registered", Color.FromArgb(255, 49, 67, 81) },
                { "EnrollmentInProgress", Color.FromArgb(255, 49, 67, 81) },
                { "AppCatalogOnly", Color.FromArgb(255, 49, 67, 81) },
                { "PendingAgent", Color.FromArgb(255, 49, 67, 81) },

                // Status: UnenrolledByFeedbackService, Blacklisted, Discovered, EnterpriseWipePending, DeviceWipePending, Unenrolled, WipeInitiated, Retired, DeviceNotFound
                { "UnenrolledByFeedbackService", Color.FromArgb(255, 245, 79, 71) },
                { "Blacklisted", Color.FromArgb(255, 245, 79, 71) },
                { "Discovered", Color.FromArgb(255, 245, 79, 71) },
                { "EnterpriseWipePending", Color.FromArgb(255, 245, 79, 71) },
                { "DeviceWipePending", Color.FromArgb(255, 245, 79, 71) },
                { "Unenrolled", Color.FromArgb(255, 245, 79, 71) },
                { "WipeInitiated", Color.FromArgb(255, 245, 79, 71) },
                { "Retired", Color.FromArgb(255, 245, 79, 71) },
                { "DeviceNotFound", Color.FromArgb(255, 245, 79, 71) },
                { "Unknown", Color.FromArgb(255, 49, 67, 81) },

                // Title: Security Status
                { "Allowed", Color.FromArgb(255, 53, 134, 21) },
                { "Blocked", Color.FromArgb(255, 245, 79, 71) },
                { "Compliant", Color.FromArgb(255, 53, 134, 21) },
                { "NonCompliant", Color.FromArgb(255, 245, 79, 71) },
                { "NotAvailable", Color.FromArgb(255, 49, 67, 81) },
                { "NotApplicable", Color.FromArgb(255, 49, 67, 81) },
                { "PendingComplianceCheck", Color.FromArgb(255, 49, 67, 81) },
                { "PendingComplianceCheckForAPolicy", Color.FromArgb(255, 49, 67, 81) },
                { "RegistrationActive", Color.FromArgb(255, 49, 67, 81) },
                { "RegistrationExpired", Color.FromArgb(255, 245, 79, 71) },
                { "Quarantined", Color.FromArgb(255, 245, 79, 71) },

                // Title: Encryption Status
                { "DeviceEncrypted", Color.FromArgb(255, 53, 134, 21) },
                { "DeviceNotEncrypted", Color.FromArgb(255, 245, 79, 71) },

                // Title: EULA Status
                { "PendingTermsOfUse", Color.FromArgb(255, 245, 79, 71) },
                { "Accepted", Color.FromArgb(255, 53, 134, 21) }
            };

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The theme is queried on every conversion, so a theme change only shows once the
            // binding converts again.
            bool isDarkMode = global::EvviNo.IntelligentHub.App.Logic.Utils.Helper.IsCurrentThemeDark();

            // The boolean branch ignores the theme: true gives 53,134,21 and false gives
            // 245,79,71, the same values the table uses for "Enrolled" and "Blocked".
            if (value is bool isTrue)
            {
                return new SolidColorBrush(isTrue
                    ? Color.FromArgb(255, 53, 134, 21) // Green
                    : Color.FromArgb(255, 245, 79, 71)); // Red
            }

            // A null value, a non-string, or a string missing from the table skips this block. For
            // example, "Retired" yields 245,79,71 in either theme.
            if (value is string status && statusToColorMap.TryGetValue(status, out Color statusColor))
            {
                // If the theme is Dark and current color is BlueShade, use White instead of BlueShade
                if (isDarkMode && statusColor == Color.FromArgb(255, 49, 67, 81))
                {
                    // Only the exact neutral value is swapped, so "Unknown" in dark mode yields
                    // 169,182,190, while the red and green entries keep their mapped colors.
                    statusColor = Color.FromArgb(255, 169, 182, 190);
                }

                return new SolidColorBrush(statusColor);
            }

            // Default fallback - BlueShade for Default Theme and White for Dark Theme
            if (!isDarkMode)
            {
                // The two fallbacks repeat the swap above, so unmatched values look the same as
                // neutral table entries in both themes.
                return new SolidColorBrush(Color.FromArgb(255, 49, 67, 81));
            }
            else
            {
                return new SolidColorBrush(Color.FromArgb(255, 169, 182, 190));
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // The value is returned unchanged; nothing maps a brush back to a status.
            return value;
        }
    }
}
