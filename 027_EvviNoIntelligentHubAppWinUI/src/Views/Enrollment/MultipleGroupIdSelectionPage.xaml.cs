using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using Microsoft.UI.Xaml.Controls;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment;

/// <summary>
/// A page for selecting one of multiple group ids.
/// </summary>
public sealed partial class MultipleGroupIdSelectionPage : Page
{
    public MultipleGroupIdSelectionPage()
    {
        this.InitializeComponent();
        // The view model is not kept because this page has no code-behind handlers that need it.
        ViewModelResolver.AutowireViewModel<MultipleGroupIdSelectionPageViewModel>(this);
    }
}
