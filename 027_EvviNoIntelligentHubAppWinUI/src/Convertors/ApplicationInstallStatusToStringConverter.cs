/*
 * Turns an ApplicationInstallStatus, or text naming it, into a localized status label looked up by
 * enum member name in the app resources. Installing shares the Installed label, and Unknown,
 * Needed, Uninstalled and AppRemoved show no label. Every other status uses its own name as the
 * key. ConvertBack is not supported.
 */
using System;
using System.Text;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// This converter will compare the int with the ApplicationInstallStatus to display the required values.
    /// </summary>
    class ApplicationInstallStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The parse result is ignored: on failure the out value is the enum default, whose
            // case then decides the output. A null value throws here because ToString is called
            // without a null check.
            Enum.TryParse( value.ToString(), out ApplicationInstallStatus applicationInstallStatus );
            switch (applicationInstallStatus)
            {
                case ApplicationInstallStatus.Installed:
                case ApplicationInstallStatus.Installing:
                    // The key comes from the matched literal rather than the status variable,
                    // which is how Installing borrows the Installed text.
                    return Windows.ApplicationModel.Resources.ResourceLoader.GetForViewIndependentUse().GetString(ApplicationInstallStatus.Installed.ToString());
                case ApplicationInstallStatus.InstallFailed:
                    return Windows.ApplicationModel.Resources.ResourceLoader.GetForViewIndependentUse().GetString(ApplicationInstallStatus.InstallFailed.ToString());
                case ApplicationInstallStatus.Deploying:
                    return Windows.ApplicationModel.Resources.ResourceLoader.GetForViewIndependentUse().GetString(ApplicationInstallStatus.Deploying.ToString());
                case ApplicationInstallStatus.Registering:
                    return Windows.ApplicationModel.Resources.ResourceLoader.GetForViewIndependentUse().GetString(ApplicationInstallStatus.Registering.ToString());
                case ApplicationInstallStatus.Unknown:
                case ApplicationInstallStatus.Needed:
                case ApplicationInstallStatus.Uninstalled:
                case ApplicationInstallStatus.AppRemoved:
                    return string.Empty;
                default:
                    return Windows.ApplicationModel.Resources.ResourceLoader.GetForViewIndependentUse().GetString(applicationInstallStatus.ToString());
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
