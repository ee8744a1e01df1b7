using System;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

/// <summary>
///     Class for the Device action confirmation content dialog.
/// </summary>
public sealed partial class DeviceActionConfirmationContentDialog : ContentDialog
{
    private readonly DeviceActionConfirmationContentDialogViewModel? viewModel;

    /// <summary>
    ///     To provide the task completion for the UI.
    ///     This is particularly essential in the Non-admin view, where before the
    ///     dialog close, it performs the dashboard refresh.
    /// </summary>
    public Task<bool> Task => TaskCompletion.Task;

    private TaskCompletionSource<bool> TaskCompletion { get; set; } = new();

    /// <summary>
    ///     Constructor of DeviceActionConfirmationContentDialog
    /// </summary>
    /// <param name="deviceActionTile">deviceActionTile object</param>
    public DeviceActionConfirmationContentDialog(DeviceActionTile? deviceActionTile = null)
    {
        InitializeComponent();

        this.viewModel = ViewModelResolver.AutowireViewModel<DeviceActionConfirmationContentDialogViewModel>(this);
        // The close handler is attached before SetData, so a close requested during SetData still
        // hides the dialog.
        this.viewModel.OnCloseDialog += OnCloseDialog;

        this.viewModel?.SetData(deviceActionTile);
    }

    private void ChangeDevicePasscode_LostFocus(object sender, RoutedEventArgs e)
    {
        var p1 = this.NewDevicePasscodeTextBox.Password.Trim();
        var p2 = this.ConfirmDevicePasscodeTextBox.Password.Trim();

        // Both passcodes are trimmed first, so values differing only by surrounding spaces count
        // as a match.
        if (!string.IsNullOrEmpty(p1) && !string.IsNullOrEmpty(p2))
        {
            // check whether two passwords are same
            this.viewModel.IsPasscodeNotMatchErrorVisible = (p1 != p2);
        }
        else
        {
            // An empty entry in either box also shows the mismatch error.
            this.viewModel.IsPasscodeNotMatchErrorVisible = true;
        }
    }

    private void Digit_ValueChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        // The Tag gives the digit position, 0 to 5 in the markup; a box without a numeric Tag is
        // ignored.
        if (sender.Tag is string tag && int.TryParse(tag, out int index))
        {
            // Only whole values 0 to 9 are passed on; anything else, including a cleared box
            // (NaN), clears that digit with null.
            this.viewModel?.UpdateDigit(index, ((args.NewValue >= 0 && args.NewValue <= 9) ? (int?)args.NewValue : default(int?)));
        }
    }

    private void OnCloseDialog(object? sender, EventArgs e)
    {
        // Hide is marshalled to the UI thread because the close event may come from a background
        // thread.
        this.viewModel?.UiDispatcher.SafeAction(() =>
                                                {
                                                    Hide();
                                                    TaskCompletion.TrySetResult(true);
                                                });
    }
}
