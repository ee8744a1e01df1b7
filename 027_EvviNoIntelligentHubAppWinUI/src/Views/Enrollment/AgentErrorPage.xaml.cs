using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    /// <summary>
    /// Shows the agent's error during enrollment; OK tells the agent to end the app. The checkout
    /// error experience shows this page too.
    /// </summary>
    public sealed partial class AgentErrorPage : Page
    {
        public AgentErrorPage()
        {
            this.InitializeComponent();
            // The returned view model is not kept, because this page has no code-behind handlers
            // that need it.
            this.AutowireViewModel<AgentErrorPageViewModel>();
        }
    }
}
