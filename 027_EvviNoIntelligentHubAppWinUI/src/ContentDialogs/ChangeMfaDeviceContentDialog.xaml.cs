using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.UI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

/// <summary>
///     Dialog for selecting a different registered MFA device
/// </summary>
public sealed partial class ChangeMfaDeviceContentDialog : ContentDialog
{
    private ChangeMfaDeviceContentDialogViewModel viewModel;

    /// <summary>
    ///     To provide the task completion for the UI.
    ///     This is particularly essential in the Non-admin view, where before the
    ///     dialog close, it performs the dashboard refresh.
    /// </summary>
    public Task<bool> Task => TaskCompletion.Task;

    /// <summary>
    /// Completed once the dialog is hidden after the view model requests it to close.
    /// </summary>
    private TaskCompletionSource<bool> TaskCompletion { get; set; } = new();

    /// <summary>
    /// Constructor of this ContentDialog
    /// </summary>
    /// <param name="myMfaDevices">Collection of MFA Devices registered</param>
    public ChangeMfaDeviceContentDialog(IEnumerable<Modules.Infra.Contract.DataContract.MyMfaDevice> myMfaDevices)
    {
        InitializeComponent();
        // The built-in close button shows only with a caption; it runs the bound CloseCommand.
        CloseButtonText = ViewModelResolver.ServiceProvider.GetService<IResourceLoader>().GetString("Close/Content");
        this.viewModel = ViewModelResolver.AutowireViewModel<ChangeMfaDeviceContentDialogViewModel>(this);
        // SetData runs before the close handler is attached, so a close raised during SetData is
        // not seen here.
        this.viewModel?.SetData(myMfaDevices);
        this.viewModel.OnCloseDialog += OnCloseDialog;
    }

    private void OnCloseDialog(object? sender, EventArgs e)
    {
        // The view model may raise the close event off the UI thread, so Hide runs through its
        // dispatcher.
        this.viewModel.UiDispatcher.SafeAction(() =>
                                               {
                                                   Hide();
                                                   TaskCompletion.TrySetResult(this.viewModel.IsChangeMfaDeviceSuccess);
                                                   // Unsubscribing inside the close handler keeps the
                                                   // view model from holding this dialog alive after it
                                                   // is hidden.
                                                   this.viewModel.OnCloseDialog -= OnCloseDialog;
                                               });
    }
}
