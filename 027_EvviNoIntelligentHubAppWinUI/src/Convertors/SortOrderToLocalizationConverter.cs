using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using System;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using Windows.ApplicationModel.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Gets the text of the currently selected sortorder based on the sortorder enum.
    /// </summary>
    public class SortOrderToLocalizationConverter : IValueConverter
    {
        /// <summary>
        /// Returns the text of the sort order enum.
        /// </summary>
        /// <param name="value">Actual value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>Sort order label.</returns>
        public object Convert(object? value, Type targetType, object? parameter, string? language)
        {
            // Values that are not SortOrder are returned as text instead of a label.
            if (value is SortOrder sSortOrder)
            {
                // Each label is looked up under a resource key that includes its "/Text" property
                // path. An unlisted SortOrder member shows the generic sort label.
                var returnString = sSortOrder switch
                {
                    SortOrder.SortAscending => ResourceLoader.GetForViewIndependentUse().GetString("SortingLabelAsc/Text"),
                    SortOrder.SortDescending => ResourceLoader.GetForViewIndependentUse().GetString("SortingLabelDesc/Text"),
                    SortOrder.SortBySize => ResourceLoader.GetForViewIndependentUse().GetString("SortingLabelSize/Text"),
                    SortOrder.SortByDateAdded => ResourceLoader.GetForViewIndependentUse().GetString("SortingLabelRecentlyAdded/Text"),
                    SortOrder.SortCustom => ResourceLoader.GetForViewIndependentUse().GetString("SortingLabelCustom/Text"),
                    _ => ResourceLoader.GetForViewIndependentUse().GetString("SortingLabelSort/Text"),
                };
                return returnString;
            }
            else
            {
                // A null value makes this call throw a NullReferenceException.
                return value.ToString();
            }
        }

        /// <summary>
        /// Support two way.
        /// </summary>
        /// <param name="value">Actual value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>Throws exception.</returns>
        /// <exception cref="NotImplementedException">Not supported.</exception>
        public object ConvertBack(object? value, Type targetType, object? parameter, string? language)
        {
            // Only supports one-way bindings.
            throw new NotImplementedException();
        }
    }
}
