/*
 * Page view model that, on arrival, asks for background processing to start by sending a
 * BackgroundProcessingCommandEvent with the Start command through the messenger. A failure to send
 * is logged under the method's name and does not stop the page from loading.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels;

using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;

public class BlackListedPageViewModel : ObservableObject, INavigationAware
{
    public BlackListedPageViewModel(ILogger<BlackListedPageViewModel> logger, IMessenger messenger)
    {
        Validator.ValidateObject(logger, nameof(logger));
        this.logger = logger;

        Validator.ValidateObject(messenger, nameof(messenger));
        this.Messenger = messenger;
    }

    private IMessenger Messenger { get; }

    private ILogger<BlackListedPageViewModel> logger { get; }

    public void HandleNavigatedTo(NavigatedToEventArgs e)
    {
        //This try is to make sure that navigated to page gets loaded even if we error out while trying to start Background processing
        try
        {
            this.Messenger.Send(new BackgroundProcessingCommandEvent(BackgroundProcessCommand.Start));
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, nameof(this.HandleNavigatedTo));
        }
    }

    /// <summary>
    /// Leaving the page sends nothing, so this view model never sends a stop command.
    /// </summary>
    public void HandleNavigatingFrom(NavigatingFromEventArgs e)
    {
    }
}
