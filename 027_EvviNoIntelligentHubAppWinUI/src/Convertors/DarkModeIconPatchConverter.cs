using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.IO;
using Windows.ApplicationModel;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors;

/// <summary>
/// Turns an "ms-appx:///" svg icon path into an image source. In the dark theme the icon's
/// "-dark" twin is taken, as the icon assets pair them (AssetKeys), when the package holds one.
/// </summary>
public class DarkModeIconPatchConverter : IValueConverter
{
    private const string AppPackageScheme = "ms-appx:///";

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var iconPath = value as string;
        if (string.IsNullOrEmpty(iconPath))
        {
            return null;
        }

        if (global::EvviNo.IntelligentHub.App.Logic.Utils.Helper.IsCurrentThemeDark()
            && iconPath.StartsWith(AppPackageScheme, StringComparison.OrdinalIgnoreCase)
            && iconPath.EndsWith(".svg", StringComparison.OrdinalIgnoreCase)
            && !iconPath.EndsWith("-dark.svg", StringComparison.OrdinalIgnoreCase))
        {
            var darkIconPath = iconPath.Substring(0, iconPath.Length - ".svg".Length) + "-dark.svg";
            var darkIconFile = Path.Combine(Package.Current.InstalledLocation.Path, darkIconPath.Substring(AppPackageScheme.Length).Replace('/', Path.DirectorySeparatorChar));
            if (File.Exists(darkIconFile))
            {
                iconPath = darkIconPath;
            }
        }

        return new SvgImageSource(new Uri(iconPath));
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // Only supports one-way bindings.
        throw new NotSupportedException("DarkModeIconPatchConverter does not support ConvertBack.");
    }
}
