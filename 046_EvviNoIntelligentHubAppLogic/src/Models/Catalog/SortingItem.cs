/*
 * Plain pair of a localization key and its value, with no change notification.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class SortingItem
    {
        public string LocalizationKey { get; set; }

        public string LocalizationValue { get; set; }
    }

}
