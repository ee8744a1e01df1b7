/*
 * Returns Visible for seven statuses (Unavailable, Uninstalled, Unknown, InstallFailed,
 * UninstallFailed, NotInstalled and Available) and Collapsed for every other status.
 */
using System;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public sealed class ApplicationProgressStatusToInVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A failed parse returns Collapsed directly here, rather than going on with the enum's
            // default value. A null value also fails to parse and collapses.
            if (Enum.TryParse(value?.ToString(), out ApplicationInstallStatus status))
            {
                return status switch
                {
                    ApplicationInstallStatus.Unavailable or ApplicationInstallStatus.Uninstalled or ApplicationInstallStatus.Unknown or ApplicationInstallStatus.InstallFailed or
                    ApplicationInstallStatus.UninstallFailed or ApplicationInstallStatus.NotInstalled or
                    ApplicationInstallStatus.Available => Visibility.Visible,
                    _ => Visibility.Collapsed
                };
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
