/*
 * Code-behind for a page that loads its XAML and obtains a DataAnalyticsPageViewModel from the
 * view-model resolver. It forwards clicks on a hyperlink to that view model's privacy-link
 * command, so the link's behaviour stays in the view model.
 */
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR;

namespace EvviNo.IntelligentHub.App.WinUI.Views.GDPR
{
    public sealed partial class DataAnalyticsPage : Page
    {
        /// <summary>
        /// Constructor of Data Analytics page.
        /// </summary>
        public DataAnalyticsPage()
        {
            this.InitializeComponent();
            ViewModel = Resolver.ViewModelResolver.AutowireViewModel<DataAnalyticsPageViewModel>(this);
        }

        private DataAnalyticsPageViewModel ViewModel
        {
            get;
            set;
        }

        private void Hyperlink_OnClick(Hyperlink sender, HyperlinkClickEventArgs args)
        {
            // The command gets null as its parameter. ViewModel is assigned in the constructor, so
            // it is already set before any click can arrive.
            this.ViewModel.OpenPrivacyLinkCommand.Execute(null);
        }
    }
}
