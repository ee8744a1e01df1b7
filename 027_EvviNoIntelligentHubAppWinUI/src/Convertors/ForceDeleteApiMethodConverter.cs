using Microsoft.UI.Xaml.Data;
using System;
using EvviNo.IntelligentHub.App.Logic.Models.Support;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converts the API method to delete based on Release configs.
    /// </summary>
    public sealed class ForceDeleteApiMethodConverter : IValueConverter
    {
        /// <summary>
        /// Converts the API method to delete based on Release configs.
        /// </summary>
        /// <param name="value">Delete API method type.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Application event.</param>
        /// <param name="language">Current language selected.</param>
        /// <returns>Returns Delete API method type.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // This changes the bound item itself as a side effect of display, so the flag stays
            // true for every later use of that item.
            if (value is DeviceProfileItem item)
            {
                // Set on every conversion and never reset to false here.
                item.UseDeleteApiMethod = true;
            }

            // The same instance is passed through, so the binding target receives the modified
            // item.
            return value;
        }

        /// <summary>
        /// Support two way during run time.
        /// </summary>
        /// <param name="value">Delete API method type.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Application event.</param>
        /// <param name="language">Current language selected.</param>
        /// <returns>Returns Delete API method type.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Passes the value back unchanged.
            return value;
        }
    }
}
