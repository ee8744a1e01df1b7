/*
 * Shows EULA text as an HTML page in a WebView2 inside a content dialog and turns the user's
 * choice into an awaitable result. The primary button yields Primary and the close button yields
 * Secondary, each hiding the dialog first.
 */
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

public sealed partial class AppActionEulaDialog : ContentDialog
{
    /// <summary>
    /// Completed by whichever button handler runs first; TrySetResult makes any later completion a
    /// no-op instead of throwing.
    /// </summary>
    private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; } = new();

    public string EulaMessage { get; set; } = null!;

    public AppActionEulaDialog()
    {
        this.InitializeComponent();
    }

    public Task<ContentMessageDialogResult> Task => this.TaskCompletion.Task;

    private void WebView_Loaded(object sender, RoutedEventArgs e)
    {
        this.terms.EnsureCoreWebView2Async();
    }

    private void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
    {
        sender.CoreWebView2.ApplyGobalSettiings();
        // This runs only after the CoreWebView2Initialized event that the Loaded handler triggers,
        // so EulaMessage must be assigned before the WebView loads; the string is rendered as a
        // whole HTML document.
        this.terms.NavigateToString(this.EulaMessage);
    }

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        this.Hide();
        this.TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
    }

    private void ContentDialog_CloseButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        this.Hide();
        this.TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
    }
}
