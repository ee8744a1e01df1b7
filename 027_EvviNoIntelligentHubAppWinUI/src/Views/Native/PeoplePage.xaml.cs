using Microsoft.UI.Xaml.Controls;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    /// <summary>
    /// An empty page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class PeoplePage : Page
    {
        public PeoplePage()
        {
            this.InitializeComponent();
            // The returned view model is not stored, so this page exposes no ViewModel property
            // for x:Bind.
            EvviNo.IntelligentHub.App.WinUI.Resolver.ViewModelResolver.AutowireViewModel<EvviNo.IntelligentHub.App.Logic.ViewModels.Native.PeoplePageViewModel>(this);
        }

    }
}
