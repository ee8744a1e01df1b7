/*
 * Code-behind for a content dialog whose outcome is exposed as an awaitable Task backed by a
 * TaskCompletionSource. The primary or secondary button sets the result and hides the dialog, and
 * so does a countdown timer when Model.ShowTimer is set. The Closing handler fills in None if
 * nothing else did.
 */
using System;
using System.Threading.Tasks;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.CustomControls;

public sealed partial class MessageContentDialog : ContentDialog
{
    public ContentMessageModel Model { get; set; } = new ContentMessageModel();

    private DispatcherTimer? timer = null;

    /// <summary>
    /// Each instance has one completion source, so the result is set once; TrySetResult keeps later
    /// attempts from throwing.
    /// </summary>
    private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; } = new TaskCompletionSource<ContentMessageDialogResult>();

    public MessageContentDialog()
    {
        this.InitializeComponent();
    }

    public Task<ContentMessageDialogResult> Task => this.TaskCompletion.Task;

    public void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        this.TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
        Hide();
    }

    public void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        this.TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
        Hide();
    }

    public void ContentDialog_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
    {
        timer?.Stop();
        if (!TaskCompletion.Task.IsCompleted)
        {
            this.TaskCompletion.TrySetResult(ContentMessageDialogResult.None);
        }
    }

    /// <summary>
    /// The timer starts on Loaded, so the countdown begins when the dialog appears, and
    /// NotifyChanged then refreshes bound model values.
    /// </summary>
    private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
    {
        if (this.Model.ShowTimer)
        {
            this.SetupTimer();
        }

        Model.NotifyChanged();
    }

    private void SetupTimer()
    {
        timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromSeconds(1);
        timer.Tick += timer_Tick;
        timer.Start();
    }

    private void timer_Tick(object? sender, object e)
    {
        // A starting TimeInSeconds of 3 drops to 0 over three ticks, and the fourth tick closes
        // the dialog with the same result as the primary button.
        if (Model.TimeInSeconds <= 0)
        {
            timer?.Stop();
            this.TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
            Hide();
        }
        else
        {
            Model.TimeInSeconds--;
        }
    }
}
