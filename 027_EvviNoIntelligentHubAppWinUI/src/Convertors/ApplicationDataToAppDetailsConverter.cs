/*
 * Builds a size-and-version caption for an EntitlementTile or ProcessedApplicationStatus, reading
 * Size and Version from either and formatting them in GetAppDetail. Any other value, or any
 * exception thrown while formatting, yields an empty string. The size unit is resolved to a
 * localized label through the app resource loader.
 */
using System;
using System.Text;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;

using Tuple = System.Tuple;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class ApplicationDataToAppDetailsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            try
            {
                switch (value)
                {
                    case EntitlementTile entitlementTile:
                        return GetAppDetail(entitlementTile.Size, entitlementTile.Version);
                    case ProcessedApplicationStatus processedApplicationStatus:
                        return GetAppDetail(processedApplicationStatus.Size, processedApplicationStatus.Version);
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the display app detail
        /// </summary>
        /// <param name="appSize">The application size</param>
        /// <param name="appVersion">The application version</param>
        /// <returns>The app size with unit, app version</returns>
        private static string GetAppDetail(long appSize, string appVersion)
        {
            bool isValidVersion = StringExtensions.TryParseVersion(appVersion, out Version? appVersionValue) && StringExtensions.IsValidVersion(appVersionValue);

            // There are four cases: no size and no valid version gives an empty string, version
            // only gives "V x", size only gives "size unit", and both give "size unit | V x".
            if (appSize <= 0 && !isValidVersion)
            {
                return string.Empty;
            }

            if (appSize <= 0)
            {
                return string.Format("V {0}", appVersionValue.ToString());
            }

            // GetAppSize returns the scaled number and a unit name. That name is parsed as
            // AppSizeUnit, and if parsing fails, result keeps the enum default, whose member name
            // is then used as the resource key.
            Tuple<float, string> appSizeDetail = appSize.GetAppSize();
            _ = Enum.TryParse(appSizeDetail.Item2, out AppSizeUnit result);
            string unitText = Windows.ApplicationModel.Resources.ResourceLoader.GetForViewIndependentUse().GetString(result.ToString());

            if (!isValidVersion)
            {
                // The size is always shown with two decimals, formatted with the current culture.
                return string.Format("{0} {1}", appSizeDetail.Item1.ToString("0.00"), unitText);
            }

            return string.Format("{0} {1} | V {2}", appSizeDetail.Item1.ToString("0.00"), unitText, appVersionValue.ToString());
        }


        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
