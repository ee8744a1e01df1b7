/*
 * Provides a banner control whose only added member is a bindable ReviewCommand, so the hosting
 * page can supply a command through binding.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System.Windows.Input;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class AppEulaBanner : UserControl
    {
        public AppEulaBanner()
        {            
            this.InitializeComponent();
        }
        /// <summary>
        /// Gets or sets the ReviewCommand.
        /// </summary>
        public ICommand ReviewCommand
        {
            get { return (ICommand)GetValue(ReviewCommandProperty); }
            set { SetValue(ReviewCommandProperty, value); }
        }
        /// <summary>
        /// The registered name must stay equal to the property name for XAML binding to find it;
        /// the null default means no command until one is set.
        /// </summary>
        public static readonly DependencyProperty ReviewCommandProperty =
            DependencyProperty.Register("ReviewCommand", typeof(ICommand), typeof(AppEulaBanner), new
                PropertyMetadata(null));
    }
}
