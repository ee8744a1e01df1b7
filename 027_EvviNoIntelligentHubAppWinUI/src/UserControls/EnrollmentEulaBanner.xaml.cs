/*
 * Gives a banner control one bindable ICommand, ReviewCommand, backed by a dependency property so
 * a host page can supply or bind a command into it. The constructor only loads the XAML layout.
 */
using System.Windows.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class EnrollmentEulaBanner : UserControl
    {
        public ICommand ReviewCommand
        {
            get => (ICommand)GetValue(ReviewCommandProperty);
            set => SetValue(ReviewCommandProperty, value);
        }

        /// <summary>
        /// Registered with a null default, so ReviewCommand returns null until a host sets or binds
        /// a command. The CLR wrapper above only forwards to GetValue and SetValue, so bindings
        /// that write the property directly behave the same.
        /// </summary>
        public static readonly DependencyProperty ReviewCommandProperty =
            DependencyProperty.Register(nameof(ReviewCommand), typeof(ICommand), typeof(EnrollmentEulaBanner), new PropertyMetadata(null));

        public EnrollmentEulaBanner()
        {
            this.InitializeComponent();
        }
    }
}
