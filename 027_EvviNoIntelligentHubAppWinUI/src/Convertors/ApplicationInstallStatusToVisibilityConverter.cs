/*
 * Decides whether one of several status indicators should show. The install status picks a group
 * (in progress, succeeded, failed or pending), and the element is Visible only when its converter
 * parameter names that group. Each status belongs to at most one group, so elements bound to the
 * same status with different parameters show at most one at a time.
 */
using System;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class ApplicationInstallStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value's string form is parsed, so an enum value, its name or its number all
            // work. If parsing fails, status keeps the enum's default value and takes whichever
            // case that value falls in, if any.
            Enum.TryParse(value?.ToString(), out ApplicationInstallStatus status);

            switch (status)
            {
                case ApplicationInstallStatus.Acknowledged:
                case ApplicationInstallStatus.Installing:
                case ApplicationInstallStatus.Downloading:
                case ApplicationInstallStatus.Installed:
                case ApplicationInstallStatus.Uninstalling:
                case ApplicationInstallStatus.Updating:
                case ApplicationInstallStatus.Verified:
                case ApplicationInstallStatus.Verifying:
                    // The parameter is matched without regard to case. For example, Installing
                    // with "progress" gives Visible, while Installing with "success" breaks out
                    // and gives Collapsed.
                    if ((parameter as string)?.ToUpper().Equals("PROGRESS") == true)
                    {
                        return Visibility.Visible;
                    }

                    break;

                case ApplicationInstallStatus.Uninstalled:
                case ApplicationInstallStatus.Updated:
                case ApplicationInstallStatus.Unavailable:
                case ApplicationInstallStatus.Successful:
                case ApplicationInstallStatus.OpenAuth:
                    if ((parameter as string)?.ToUpper().Equals("SUCCESS") == true)
                    {
                        return Visibility.Visible;
                    }

                    break;

                case ApplicationInstallStatus.UninstallFailed:
                case ApplicationInstallStatus.InstallFailed:
                case ApplicationInstallStatus.UpdateFailed:
                case ApplicationInstallStatus.Failed:
                case ApplicationInstallStatus.PresenceFailed:
                case ApplicationInstallStatus.VerificationFailed:
                    if ((parameter as string)?.ToUpper().Equals("FAILURE") == true)
                    {
                        return Visibility.Visible;
                    }

                    break;

                case ApplicationInstallStatus.Reboot:
                case ApplicationInstallStatus.Gate:
                    // PENDING is compared ordinally and without regard to case, while the other
                    // groups are compared through ToUpper.
                    if (string.Equals(parameter as string,
                            "PENDING",
                            StringComparison.OrdinalIgnoreCase))
                    {
                        return Visibility.Visible;
                    }

                    break;
            }

            // Statuses in no group, a null or non-string parameter, and a group mismatch all end
            // here.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
