/*
 * Provides content dialogs that a bound boolean can close: GenericContentDialog loads its XAML
 * layout, and HubDialog hides itself when its HideDialog dependency property becomes true.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EvviNo.IntelligentHub.App.WinUI.CustomControls
{
    /// <summary>
    /// Generic Dialog that can be utilized to display simple content
    /// </summary>
    [SuppressMessage("ApiDesign", "CA1515:Consider making public types internal", Justification = "WinRT")]
    public sealed partial class GenericContentDialog : HubDialog
    {
        public GenericContentDialog()
        {
            this.InitializeComponent();
        }
    }

    /// <summary>
    /// Dialog that can be closed/hidden using a boolean property
    /// </summary>
    [SuppressMessage("ApiDesign", "CA1515:Consider making public types internal", Justification = "WinRT")]
    public class HubDialog : ContentDialog
    {
        /// <summary>
        /// Defaults to false. The callback runs only when the stored value changes, so after one
        /// hide the property must go back to false before another true can hide the dialog again.
        /// </summary>
        public static readonly DependencyProperty HideDialogProperty = DependencyProperty.Register(nameof(HideDialog), typeof(bool), typeof(HubDialog), new PropertyMetadata(false, HideDialogPropertyValueChanges));

        public bool HideDialog
        {
            get => (bool)GetValue(HideDialogProperty);
            set => SetValue(HideDialogProperty, value);
        }

        private static void HideDialogPropertyValueChanges(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a true value acts; returning to false leaves the dialog as it is and never
            // reopens it.
            var isHideDialog = Convert.ToBoolean(e.NewValue);
            if (isHideDialog)
            {
                var dialog = d as HubDialog;
                dialog?.Hide();
            }
        }
    }
}
