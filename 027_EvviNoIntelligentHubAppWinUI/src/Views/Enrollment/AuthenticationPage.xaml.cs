using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    /// <summary>
    /// The sign-in page the HMAC, checkout and manual checkout experiences share; the view model
    /// their registration names decides which fields it asks for.
    /// </summary>
    public sealed partial class AuthenticationPage : Page
    {
        public AuthenticationPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view model is known only from the navigation parameters ("VIEWMODEL_NAME"), so it is
        /// resolved here and handed the navigation, as VidmLoginPage does.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            var viewModel = this.AutowireViewModel<IAuthContentDialogViewModel>((e?.Parameter as NavigationParameters)?.GetValue<string>("VIEWMODEL_NAME"));

            var navigatedEvent = new NavigatedToEventArgs(e?.Content, e?.SourcePageType, NavigationType.NewTask, true, e?.Parameter);
            (viewModel as INavigationAware)?.HandleNavigatedTo(navigatedEvent);

            base.OnNavigatedTo(e);
        }
    }
}
