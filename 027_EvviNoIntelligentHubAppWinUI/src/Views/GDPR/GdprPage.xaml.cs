/*
 * Code-behind for a host page that hands its view model the page's inner PageFrame and then
 * forwards the page's navigation events to it. OnNavigatedTo and OnNavigatingFrom each run the
 * base Page handler first and then pass the same event arguments on, so the view model sees both
 * arrival and departure.
 */
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR;

namespace EvviNo.IntelligentHub.App.WinUI.Views.GDPR
{
    public sealed partial class GdprPage : Page
    {
        GdprPageViewModel viewModel;
        /// <summary>
        /// Constructor of GDPR Page.
        /// </summary>
        public GdprPage()
        {
            this.InitializeComponent();
            viewModel = Resolver.ViewModelResolver.AutowireViewModel<GdprPageViewModel>(this);
            // This must follow InitializeComponent, which creates PageFrame from the XAML.
            // Assigning it earlier would give the view model a null frame.
            viewModel.CurrentFrame = this.PageFrame;
        }

        /// <summary>
        /// Called prior to appearing
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            viewModel.HandleNavigatedTo(e);
        }

        /// <summary>
        /// Called prior to disappearing
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            this.viewModel.HandleNavigatingFrom(e);
        }

        
    }
}
