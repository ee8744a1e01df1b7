/*
 * Code-behind for a page that gets its view model from ViewModelResolver when it is constructed
 * and disposes of it when the page unloads. It also takes keyboard focus once loaded and opens the
 * flyout attached to an element when that element is double-tapped.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Support;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Support
{
    public sealed partial class AccountsPage : Page
    {
        private AccountsPageViewModel viewModel;

        public AccountsPage()
        {
            InitializeComponent();
            this.viewModel = ViewModelResolver.AutowireViewModel<AccountsPageViewModel>(this);
            this.Unloaded += this.AccountsPage_Unloaded;
        }

        private void AccountsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional call covers the resolver returning no view model.
            this.viewModel?.Dispose();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus(FocusState.Keyboard);
        }

        private void About_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            FlyoutBase.ShowAttachedFlyout((FrameworkElement)sender);
        }
    }
}
