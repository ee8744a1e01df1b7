/*
 * Builds a page from its markup and attaches a BlackListedPageViewModel to it through the
 * resolver.
 */
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Pages
{
    public sealed partial class BlackListedPage : Page
    {
        public BlackListedPage()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so the page's markup elements already exist when the
            // view model is wired.
            ViewModelResolver.AutowireViewModel<BlackListedPageViewModel>(this);
        }
    }
}
