using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using EvviNo.IntelligentHub.App.Logic.Helpers;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converts a workflow ProgressText into Visibility: Visible when
    /// WorkflowStatusDisplayHelper says the status text should be shown, Collapsed otherwise.
    /// </summary>
    public sealed class WorkflowStatusTextToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Exceptions from the helper are swallowed so a binding never fails; the text is then
            // hidden.
            try
            {
                return WorkflowStatusDisplayHelper.ShouldShowStatusText(value?.ToString())
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
