/*
 * Supplies fixed colors and the application-wide button and progress styles for the privacy pages.
 * The constructor resolves the three styles once from Application.Current.Resources, searching
 * merged dictionaries recursively. The application and its resources must therefore be loaded
 * before a GdprStyle is created. Later resource changes are not picked up unless the settable
 * style properties are assigned.
 */
using Windows.UI;
using static Microsoft.UI.Colors;
using Microsoft.UI.Xaml;

namespace EvviNo.IntelligentHub.GDPR
{
    public class GdprStyle : IPageProperties
    {
        public GdprStyle()
        {
            ButtonStyle = RetreiveValueFromDictionary<Style>("RoundedCornerButton");
            CancelButtonStyle = RetreiveValueFromDictionary<Style>("CancelbuttonStyle");
            ProgressRingStyle = RetreiveValueFromDictionary<Style>("HubProgressBar");
        }

        public Color PageBackgroundColor => White;

        public Color PrivacyBgColor => White;

        public Color PrivacyTitleColor => Black;

        public Color PrivacyContentColor => Gray;

        public Color PageTitleColor => Black;

        public Color PageContentColor => Black;

        public Color PrivacyBorderColor => Gray;

        public Style ButtonStyle { get; set; }

        public Style CancelButtonStyle { get; set; }

        public Style ProgressRingStyle { get; set; }

        private T RetreiveValueFromDictionary<T>(string key)
        {
            return FindResourceByKey<T>(Application.Current.Resources, key);
        }

        private T FindResourceByKey<T>(ResourceDictionary resource, string key)
        {
            // A key in this dictionary wins over the same key in any merged dictionary. The value
            // is cast to T, which throws InvalidCastException if the resource has another type.
            if (resource.ContainsKey(key))
            {
                return (T)resource[key];
            }
            else if (resource.MergedDictionaries != null && resource.MergedDictionaries.Count > 0)
            {
                // Merged dictionaries are searched depth-first in list order, and the first
                // non-null hit is returned. A key found nowhere yields default, which is null for
                // Style.
                foreach (var merged in resource.MergedDictionaries)
                {
                    var data = FindResourceByKey<T>(merged, key);
                    if (data != null)
                    {
                        return data;
                    }
                }
                return default;
            }
            else
            {
                return default;
            }
        }
    }
}
