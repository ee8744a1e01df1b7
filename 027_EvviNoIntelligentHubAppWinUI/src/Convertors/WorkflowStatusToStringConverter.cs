/*
 * Resolves display text for a workflow status in up to two resource lookups, and never lets an
 * exception or null reach the binding: each failure path yields an empty string.
 */
using System;
using Microsoft.UI.Xaml.Data;
using Windows.ApplicationModel.Resources;
using EvviNo.IntelligentHub.App.Logic.Helpers;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Maps a workflow ProgressText to its localized text through
    /// WorkflowStatusDisplayHelper.GetResourceKey, falling back to the unknown status text.
    /// </summary>
    public sealed class WorkflowStatusToStringConverter : IValueConverter
    {
        private const string UnknownResourceKey = "WorkflowStatusUnknown";

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            try
            {
                var resourceLoader = ResourceLoader.GetForViewIndependentUse();
                var resourceKey = WorkflowStatusDisplayHelper.GetResourceKey(value?.ToString());

                string localizedText = resourceLoader.GetString(resourceKey);
                // The second lookup runs only when the first is empty and its key was not already
                // the unknown key, so an empty unknown resource is not read twice.
                if (string.IsNullOrEmpty(localizedText)
                    && !string.Equals(resourceKey, UnknownResourceKey, StringComparison.Ordinal))
                {
                    localizedText = resourceLoader.GetString(UnknownResourceKey);
                }

                // Guards against a null from the loader so the binding always gets a string.
                return localizedText ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
