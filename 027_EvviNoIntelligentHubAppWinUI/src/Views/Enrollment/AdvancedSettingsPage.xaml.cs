using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    /// <summary>
    /// Proxy and image mode settings. ModalDialogService shows this page inside its dialog, binds
    /// the dialog to the page's view model and hands the navigation parameters over here.
    /// </summary>
    public sealed partial class AdvancedSettingsPage : Page, IContentDialog
    {
        private readonly AdvanceSettingsContentDialogViewModel viewModel;

        public AdvancedSettingsPage()
        {
            this.InitializeComponent();
            this.viewModel = this.AutowireViewModel<AdvanceSettingsContentDialogViewModel>();
        }

        public void SetNavigationParameters(NavigationParameters navigationParameters)
        {
            this.viewModel.HandleNavigation(navigationParameters);
        }
    }
}
