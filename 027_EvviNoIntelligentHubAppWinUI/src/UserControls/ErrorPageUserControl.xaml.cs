/*
 * Shows an error state through a bindable ErrorStatus string and turns a refresh button click into
 * a plain RefreshPageClick event, leaving the reload itself to whoever subscribes.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using EvviNo.IntelligentHub.App.Logic;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class ErrorPageUserControl : UserControl
    {
        public ErrorPageUserControl()
        {
            this.InitializeComponent();
        }

        public event EventHandler? RefreshPageClick;

        private void RefreshPage_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click does nothing. The sender passed on is this control
            // rather than the clicked button, and no event data is carried.
            RefreshPageClick?.Invoke(this, EventArgs.Empty);
        }

        public string ErrorStatus
        {
            get { return (string)GetValue(ErrorStatusProperty); }
            set { SetValue(ErrorStatusProperty, value); }
        }

        /// <summary>
        /// Registered with null metadata, so there is no change callback and the value reads as
        /// null until something sets it.
        /// </summary>
        public static readonly DependencyProperty ErrorStatusProperty =
            DependencyProperty.Register("ErrorStatus", typeof(string), typeof(ErrorPageUserControl), null);
    }
}
