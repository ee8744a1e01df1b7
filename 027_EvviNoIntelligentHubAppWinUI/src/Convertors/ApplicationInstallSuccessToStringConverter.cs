/*
 * Maps a finished install status to a localized outcome label. Unavailable, OpenAuth and
 * Successful all read as Installed, Updated and Uninstalled get their own strings, and every other
 * status reads as Unknown.
 */
using System;
using Windows.ApplicationModel.Resources;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class ApplicationInstallSuccessToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value must be non-null, since ToString is called on it directly. An unparseable
            // string leaves status at the enum's default value, which then takes whichever case
            // matches it.
            Enum.TryParse(value.ToString(), out ApplicationInstallStatus status);
            switch (status)
            {
                case ApplicationInstallStatus.Unavailable:
                case ApplicationInstallStatus.OpenAuth:
                case ApplicationInstallStatus.Successful:
                    return ResourceLoader.GetForViewIndependentUse().GetString("Installed");
                case ApplicationInstallStatus.Updated:
                    return ResourceLoader.GetForViewIndependentUse().GetString("Updated");
                case ApplicationInstallStatus.Uninstalled:
                    return ResourceLoader.GetForViewIndependentUse().GetString("Uninstalled");
                default:
                    return ResourceLoader.GetForViewIndependentUse().GetString("Unknown");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
