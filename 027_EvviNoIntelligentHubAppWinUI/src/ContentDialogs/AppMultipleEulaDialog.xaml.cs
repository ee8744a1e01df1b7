/*
 * Lists pending EULAs and lets the user pick one, reporting the pick through SelectedEula and an
 * awaitable result. The constructor stores the list, and the view model receives it only when the
 * root element raises Loaded. Clicking an item stores it and completes with Primary, while the
 * close button or any other way of closing completes with Secondary.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

public sealed partial class AppMultipleEulaDialog : ContentDialog
{
	private TaskCompletionSource<ContentMessageDialogResult> TaskCompletion { get; set; } = new();

	private AppMultipleEulaViewModel viewModel = null!;
	private IEnumerable<AppEulaInfo> pendingEulas;

	public AppMultipleEulaDialog(IEnumerable<AppEulaInfo> pendingEulas)
	{
		this.InitializeComponent();
		this.viewModel = ViewModelResolver.AutowireViewModel<AppMultipleEulaViewModel>(this);
		this.pendingEulas = pendingEulas;
		// Covers dismissals that bypass the buttons; because the task uses TrySetResult, this has
		// no effect once an item click has already set Primary.
		this.Closed += this.AppMultipleEulaDialog_Closed;
    }

	private void AppMultipleEulaDialog_Closed(ContentDialog sender, ContentDialogClosedEventArgs args)
    {
        TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
    }

    public Task<ContentMessageDialogResult> Task => TaskCompletion.Task;

	/// <summary>
	/// Stays default until an item is clicked, so it is meaningful only after a Primary result.
	/// </summary>
	public AppEulaInfo SelectedEula { get; private set; } = default!;

    private void Root_Loaded(object sender, RoutedEventArgs e)
    {
		this.viewModel.LoadPageData(this.pendingEulas);
    }

    private void PendingEulaList_ItemClick(object sender, ItemClickEventArgs e)
    {
        // Clicks on items of any other type are ignored and the dialog stays open.
        if(e.ClickedItem is AppEulaInfo eula)
        {
            // Assigned before the task completes, so a caller resuming on Primary reads the
            // clicked item; unlike the buttons, the result is set before Hide here.
            SelectedEula = eula;
            this.TaskCompletion.TrySetResult(ContentMessageDialogResult.Primary);
            this.Hide();
        }
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        this.Hide();
        TaskCompletion.TrySetResult(ContentMessageDialogResult.Secondary);
    }
}
