/*
 * Produces either a label or an icon URI for a catalog entitlement, depending on GetDisplayName.
 * Convert takes the subtype, type and ThinApp-package flag from an EntitlementTile or
 * EntitlementWeb and passes them to ConvertEntitlement. Both branches there run the same ordered
 * chain of type checks, so the first match wins and anything unmatched falls to the website label
 * or icon. The Horizon, Citrix and ThinApp labels are literal strings, while the others come from
 * resources.
 */
using System;
using System.Linq;
using Windows.ApplicationModel.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using Microsoft.UI.Xaml.Data;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class AppTypeToDisplayNameOrIconConverter : IValueConverter
    {
        /// <summary>
        /// When true, Convert returns a label; otherwise it returns an ms-appx icon URI. It is set
        /// per converter instance.
        /// </summary>
        public bool GetDisplayName { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Any other value, null included, gives null.
            return value switch
            {
                EntitlementTile entitlement => ConvertEntitlement(entitlement.SubType, entitlement.Type, entitlement.ThinappPackage),
                EntitlementWeb entitlement => ConvertEntitlement(entitlement.subType, entitlement.type, entitlement.thinappPackage),
                _ => null
            };
        }

        /// <summary>
        /// The order of the checks matters. A NATIVE type whose subtype is in the Horizon or Citrix
        /// lists is reported as Horizon or Citrix. A NATIVE entry with a THINAPP subtype skips the
        /// native check and lands on one of the two ThinApp cases.
        /// </summary>
        private object ConvertEntitlement(string subType, string type, bool thinappPackage)
        {
            if (GetDisplayName)
            {
                if (IsResourceTypeHorizon(subType))
                {
                    return "Horizon";
                }

                if (IsResourceTypeCitrix(subType))
                {
                    return "Citrix";
                }

                if (IsResourceTypeNative(type, subType))
                {
                    return ResourceLoader.GetForViewIndependentUse().GetString("AppTypeWindows/Text");
                }

                if (IsResourceTypeThinapp(subType, thinappPackage))
                {
                    return "Thinapp";
                }

                if (IsResourceTypeThinappPackage(subType, thinappPackage))
                {
                    return ResourceLoader.GetForViewIndependentUse().GetString("AppTypeThinappPackage/Text");
                }

                if (IsResourceTypeAppVolumes(type, subType))
                {
                    return ResourceLoader.GetForViewIndependentUse().GetString("AppTypeAppVolumes/Text");
                }

                return ResourceLoader.GetForViewIndependentUse().GetString("AppTypeWebsite/Text");
            }
            else
            {
                // The icon branch upper-cases subType before matching, while the label branch
                // compares it as given, so a lower-case subtype can match the icon checks yet miss
                // the label checks. The type is not upper-cased in either branch, and subType must
                // be non-null here.
                subType = subType.ToUpper();

                if (IsResourceTypeHorizon(subType))
                {
                    return "ms-appx:///Assets/Icons/icon-horizon-watermark.svg";
                }

                if (IsResourceTypeCitrix(subType))
                {
                    return "ms-appx:///Assets/Icons/icon-citrix-watermark.svg";
                }

                if (IsResourceTypeNative(type, subType))
                {
                    return "ms-appx:///Assets/Icons/icon-windows.svg";
                }

                if (IsResourceTypeThinapp(subType, thinappPackage))
                {
                    return "ms-appx:///Assets/Icons/icon-thinapp-watermark.svg";
                }

                if (IsResourceTypeThinappPackage(subType, thinappPackage))
                {
                    return "ms-appx:///Assets/Icons/icon-thinapp-package.svg";
                }

                if (IsResourceTypeAppVolumes(type, subType))
                {
                    return "ms-appx:///Assets/Icons/icon-app-volumes.svg";
                }

                return "ms-appx:///Assets/Icons/icon-website.svg";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// App Volumes needs both the exact type LOCAL and the exact subtype APPVOLUMES.
        /// </summary>
        private static bool IsResourceTypeAppVolumes(string resourceType, string resourceSubType)
        {
            return (resourceType == "LOCAL" && resourceSubType ==
                "APPVOLUMES");
        }

        private bool IsResourceTypeHorizon(string resourceType)
        {
            return AppTypeResourceConstants.HorizonResources.Contains(resourceType);
        }

        private bool IsResourceTypeCitrix(string resourceType)
        {
            return AppTypeResourceConstants.CitrixResources.Contains(resourceType);
        }

        /// <summary>
        /// The two ThinApp checks split the THINAPP subtype on the package flag, so exactly one of
        /// them holds for any THINAPP subtype.
        /// </summary>
        private bool IsResourceTypeThinapp(string resourceType, bool thinAppPackage)
        {
            return resourceType == "THINAPP" && !thinAppPackage;
        }

        private bool IsResourceTypeThinappPackage(string resourceType, bool thinAppPackage)
        {
            return resourceType == "THINAPP" & thinAppPackage;
        }

        private bool IsResourceTypeNative(string resourceType, string resourceSubType)
        {
            return resourceType == "NATIVE" &&
                resourceSubType != "THINAPP";
        }
    }
}
