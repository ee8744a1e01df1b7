using System;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.UI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

/// <summary>
/// Class for the Device attributes content dialog.
/// </summary>
public sealed partial class DeviceAttributesContentDialog : ContentDialog
{
    private readonly IDeviceAttributesContentDialogViewModel? viewModel;

    /// <summary>
    /// Task for UI
    /// </summary>
    public Task<bool> Task => TaskCompletion.Task;

    /// <summary>
    /// Completed once the dialog is hidden after the view model requests it to close.
    /// </summary>
    private TaskCompletionSource<bool> TaskCompletion { get; set; } = new();
    
    /// <summary>
    /// Constructor of the Device Attribute Content Dialogs
    /// </summary>
    /// <param name="deviceDetailInfo">The DeviceDetailAttributes object</param>
    public DeviceAttributesContentDialog(DeviceDetailAttributes deviceDetailInfo)
    {
        this.InitializeComponent();
        // The built-in close button shows only with a caption; it runs the bound CloseCommand.
        this.CloseButtonText = ViewModelResolver.ServiceProvider.GetService<IResourceLoader>().GetString("Close/Content");

        this.viewModel = ViewModelResolver.AutowireViewModel<IDeviceAttributesContentDialogViewModel>(this);
        // The handler stays attached for the dialog's lifetime; it is never removed here.
        this.viewModel.OnCloseDialog += OnCloseDialog;

        this.viewModel?.SetData(deviceDetailInfo);
        // The view model is set as DataContext so the markup bindings resolve against it.
        this.DataContext = viewModel;
    }

    private void OnCloseDialog(object? sender, EventArgs e)
    {
        // Hide goes through the view model's UI dispatcher since the close event may fire off the
        // UI thread.
        this.viewModel?.UiDispatcher.SafeAction(() =>
        {
            Hide();
            TaskCompletion.TrySetResult(true);
        });
    }

}
