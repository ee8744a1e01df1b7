/*
 * Turns the user's button choice in a plain content dialog into an awaitable result. The primary
 * button completes Task with Primary and the close button with Secondary, after hiding the dialog.
 */
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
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

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

public sealed partial class AppEulaContentDialog : ContentDialog
{
    /// <summary>
    /// Created with the dialog, so each instance produces one result; TrySetResult ignores any
    /// completion after the first.
    /// </summary>
    private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; } = new();

    public AppEulaContentDialog()
    {
        InitializeComponent();
    }

    public Task<ContentMessageDialogResult> Task => TaskCompletion.Task;

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // Hide is requested before the result is set, so code awaiting Task continues with the
        // dialog already on its way out.
        Hide();
        TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
    }

    private void ContentDialog_CloseButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        Hide();
        TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
    }
}
