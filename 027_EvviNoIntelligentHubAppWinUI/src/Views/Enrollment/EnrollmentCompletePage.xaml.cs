using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.System;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    /// <summary>
    /// An enrollment complete page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class EnrollmentCompletePage : Page
    {
        public EnrollmentCompletePage()
        {
            this.InitializeComponent();
            // The returned view model is not kept, because this page has no code-behind handlers
            // that need it.
            this.AutowireViewModel<EnrollmentCompletePageViewModel>();
        }
    }
}
