/*
 * Turns a web error status into a localized message for the user. The value is parsed
 * case-insensitively by name or number; certificate errors, Unauthorized and a group of request
 * errors each share one resource, and every other parsed status uses a generic error text. Values
 * that do not parse are shown as their own string.
 */
using System;
using Microsoft.UI.Xaml.Data;
using Windows.ApplicationModel.Resources;
using Windows.Web;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public sealed class WebErrorStatusToMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, string language)
        {
            if (value != null && Enum.TryParse<WebErrorStatus>(value.ToString(), ignoreCase: true, out var webError))
            {
                // Translate web error message to customer
                switch (webError)
                {
                    case WebErrorStatus.CertificateCommonNameIsIncorrect:
                    case WebErrorStatus.CertificateExpired:
                    case WebErrorStatus.CertificateContainsErrors:
                    case WebErrorStatus.CertificateRevoked:
                    case WebErrorStatus.CertificateIsInvalid:
                        // Keys are built from enum names, so all five certificate cases read the
                        // "CertificateIsInvalid/Text" resource.
                        return ResourceLoader.GetForViewIndependentUse().GetString($"{WebErrorStatus.CertificateIsInvalid}/Text");
                    case WebErrorStatus.Unauthorized:
                        return ResourceLoader.GetForViewIndependentUse().GetString($"{WebErrorStatus.Unauthorized}/Text");
                    case WebErrorStatus.BadRequest:
                    case WebErrorStatus.RequestEntityTooLarge:
                    case WebErrorStatus.RequestUriTooLong:
                    case WebErrorStatus.RequestedRangeNotSatisfiable:
                        // The four request errors share the "BadRequest/Text" resource.
                        return ResourceLoader.GetForViewIndependentUse().GetString($"{WebErrorStatus.BadRequest}/Text");
                    default:
                        return ResourceLoader.GetForViewIndependentUse().GetString("Error_Description/Text");
                }
            }

            // A null value returns null, and unparsable text such as "timeout?" is returned as is.
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
