/*
 * Enrollment welcome page that builds its XAML content and then attaches WelcomePageViewModel
 * through AutowireViewModel.
 */
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.UserControls;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment;

public sealed partial class WelcomePage : Page
{
    #region Constructors

    public WelcomePage()
    {
        InitializeComponent();
        this.AutowireViewModel<WelcomePageViewModel>();
    }

    #endregion
}
