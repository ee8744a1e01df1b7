/*
 * Collects a justification and sends an approval request through a resolved view model, then
 * reports which button closed the dialog as an awaitable result. The constructor resolves the view
 * model and passes it the optional entitlement, each text change pushes the current justification
 * into it, and the primary button runs its send command before completing with Primary. The close
 * button completes with Secondary.
 */
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using Microsoft.UI.Xaml.Markup;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using WinRT;
using WinRT.Interop;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

public sealed partial class AppApprovalDialog : ContentDialog
{
    public string AppName { get; set; } = null!;

    private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; } = new();

    private AppApprovalContentDialogViewModel viewModel = null!;

    public AppApprovalDialog(EntitlementTile entitlement = null)
    {
        InitializeComponent();
        // Resolution may yield null, which is why every later use goes through ?.; without a view
        // model the buttons still hide the dialog and complete the task.
        viewModel = ViewModelResolver.AutowireViewModel<AppApprovalContentDialogViewModel>(this);
        viewModel?.SetData(entitlement);
    }

    public Task<ContentMessageDialogResult> Task => TaskCompletion.Task;

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Sends the whole current text on every change, so the view model already holds the latest
        // justification when the send command runs.
        viewModel?.SetJustificationText(Justification.Text);
    }

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        Hide();
        // The dialog itself is the command parameter, and Execute returns before the result is
        // set, so an awaiting caller resumes only after that call.
        viewModel?.SendForApprovalCommand?.Execute(this);
        TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
    }

    private void ContentDialog_CloseButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        Hide();
        TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
    }
}
