/*
 * Maps an install status to the visibility of a progress percentage. The bound value is parsed by
 * name from its string form; terminal statuses are always collapsed, Downloading and Installing
 * show, and every other or unparsable value hides. IsNegative flips only the last two outcomes,
 * never the terminal case.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class StatusToProgressPercVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// With IsNegative true, Installing gives Collapsed, a null value gives Visible, and
        /// Success still gives Collapsed.
        /// </summary>
        public bool IsNegative { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The parse is case-sensitive and also accepts numeric strings, so an undefined number
            // parses but falls through to the final return.
            if (Enum.TryParse<ApplicationInstallStatus>(value?.ToString(), out var applicationInstallStatus))
            {
                if (IsCompletedStatus(applicationInstallStatus))
                {
                    return Visibility.Collapsed;
                }

                if (applicationInstallStatus == ApplicationInstallStatus.Downloading || applicationInstallStatus == ApplicationInstallStatus.Installing)
                {
                    return IsNegative ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            return IsNegative ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists the statuses treated as finished; any status not listed, including undefined
        /// numeric values, returns false.
        /// </summary>
        private bool IsCompletedStatus(ApplicationInstallStatus applicationInstallStatus)
        {
            switch (applicationInstallStatus)
            {
                case ApplicationInstallStatus.Failed:
                case ApplicationInstallStatus.Success:
                case ApplicationInstallStatus.NoLongerManaged:
                case ApplicationInstallStatus.Uninstalled:
                case ApplicationInstallStatus.Canceled:
                case ApplicationInstallStatus.DependentAppError:
                case ApplicationInstallStatus.Expired:
                case ApplicationInstallStatus.EmbargoScheduled:
                case ApplicationInstallStatus.EmbargoInProgress:
                case ApplicationInstallStatus.RestoreToPreviousVersion:
                case ApplicationInstallStatus.PendingReboot:
                case ApplicationInstallStatus.Removed:
                case ApplicationInstallStatus.NotApplicable:
                    return true;
                default:
                    return false;
            }
        }
    }
}
