/*
 * Maps an ApplicationInstallStatus, given as an enum value or its name or number as text, to
 * Visible or Collapsed. The flag properties set on the converter instance pick which statuses
 * count as visible. The flags are checked in a fixed order (Scheduled, UninstalledOnly, Installed,
 * WorkFlow) and the first one set decides, while with none set a default set applies. Input that
 * does not parse is Collapsed.
 */
using System;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

/// <summary>
/// it basically converts the <see cref="ApplicationInstallStatus"/> values and compare with final given values
/// based on the final status we will compute the final result.
/// </summary>
public sealed class ApplicationCompletedStatusToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// If several flags are true, only the first in checking order has effect, so IsInstalled set
    /// together with IsScheduled acts as IsScheduled alone.
    /// </summary>
    public bool IsInstalled { get; set; }
    public bool IsWorkFlow { get; set; }

    public bool IsScheduled {get; set; }

    public bool IsUninstalledOnly { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // value?.ToString() turns null into a failed parse, so a null value falls through to
        // Collapsed.
        if (Enum.TryParse<ApplicationInstallStatus>(value?.ToString(), out var status))
        {
            if (IsScheduled)
            {
                return status == ApplicationInstallStatus.Deploying
                || status == ApplicationInstallStatus.Registering
                || status == ApplicationInstallStatus.PatchDownloading
                || status == ApplicationInstallStatus.PatchInstalling
                    ? Visibility.Visible : Visibility.Collapsed;
            }

            if (IsUninstalledOnly)
            {
                return status == ApplicationInstallStatus.Uninstalled ? Visibility.Visible : Visibility.Collapsed;
            }

            if (IsInstalled)
            {
                return status == ApplicationInstallStatus.Needed
                || status == ApplicationInstallStatus.InstallCompleted
                || status == ApplicationInstallStatus.UpdateAvailable ? Visibility.Visible : Visibility.Collapsed;
            }

            if (IsWorkFlow)
            {
                return status == ApplicationInstallStatus.Needed
                || status == ApplicationInstallStatus.NotInstalled
                || status == ApplicationInstallStatus.Unknown ? Visibility.Visible : Visibility.Collapsed;
            }

            // This default applies when no flag is set: for example Uninstalling is Visible, while
            // InstallCompleted is Collapsed.
            return status == ApplicationInstallStatus.Uninstalled 
                || status == ApplicationInstallStatus.NotInstalled 
                || status == ApplicationInstallStatus.Uninstalling 
                || status == ApplicationInstallStatus.UninstallFailed 
                || status == ApplicationInstallStatus.Unknown 
                || status == ApplicationInstallStatus.Deploying 
                || status == ApplicationInstallStatus.Registering ? Visibility.Visible : Visibility.Collapsed;
        }
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
