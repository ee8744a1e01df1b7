using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels;

/// <summary>
/// Base class for hub view models that handle client platform requests.
/// </summary>
public abstract class HubViewModelBase : ObservableObject,
                                         IViewNavigationAware,
                                         INavigationAware,
                                         IHubCommMessageHandler
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HubViewModelBase" /> class.
    /// </summary>
    /// <param name="logger">The instance of logger.</param>
    /// <param name="uiDispatcher">The instance of UIDispatcher.</param>
    /// <param name="hubMessageQueue">The instance of HubMessageQueue.</param>
    protected HubViewModelBase(
        ILogger<HubViewModelBase> logger,
        IUIDispatcher uiDispatcher,
        IHubMessageQueue hubMessageQueue)
    {
        // All three dependencies are checked before any is stored, so a half-built instance is
        // never left with a missing one.
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
        Validator.ValidateObject(hubMessageQueue, nameof(hubMessageQueue));

        this.Logger = logger;
        this.UiDispatcher = uiDispatcher;
        this.HubMessageQueue = hubMessageQueue;
        // Starts empty so SendResponse sends nothing until a request id arrives by navigation or
        // SendMessageToView.
        this.Request_Id = string.Empty;
    }

    protected internal string Request_Id;

    private string errorText;

    private bool errorTextVisible;

    /// <summary>
    /// The IsProgress Ring visibility.
    /// </summary>
    private bool isProgressRingVisible;

    /// <summary>
    /// Protected property. NavigationParameter
    /// </summary>
    protected NavigationParameters navigationParameters;

    /// <summary>
    /// Gets the logger.
    /// </summary>
    public ILogger<HubViewModelBase> Logger { get; }

    /// <summary>
    /// Gets the UI dispatcher.
    /// </summary>
    public IUIDispatcher UiDispatcher { get; }

    /// <summary>
    /// Gets the HubMessageQueue.
    /// </summary>
    protected IHubMessageQueue HubMessageQueue { get; }

    /// <summary>
    /// Gets or sets the error text.
    /// </summary>
    public string ErrorText
    {
        get => errorText;
        set => UiDispatcher.SafeAction(() => SetProperty(ref errorText, value));
    }

    /// <summary>
    /// Gets or sets the progress ring visibility.
    /// </summary>
    public bool IsProgressRingVisible
    {
        get => isProgressRingVisible;
        set => UiDispatcher.SafeAction(() => SetProperty(ref isProgressRingVisible, value));
    }

    /// <summary>
    /// Gets or sets the error text visibility.
    /// </summary>
    public bool ErrorTextVisible
    {
        get => errorTextVisible;
        set => UiDispatcher.SafeAction(() => SetProperty(ref errorTextVisible, value));
    }

    /// <inheritdoc/>
    public virtual void HandleNavigatedTo(NavigatedToEventArgs e)
    {
        // Register with Message queue.
        HubMessageQueue.RegisterMessageHandler(this);

        // If parameter is not null Get navigation parameters and Set request data to screen.
        if (e?.Parameter != null)
        {
            // A parameter of another type leaves navigationParameters null, and every later lookup
            // then yields the default value.
            this.navigationParameters = e.Parameter as NavigationParameters;
        }

        // Read on every navigation, so a missing REQUEST_ID resets the id to null and clears any
        // earlier request.
        this.Request_Id = this.GetNavParameterValue<string>("REQUEST_ID");

        // Set the error message if request_Id is not null/empty.
        if (!string.IsNullOrEmpty(this.Request_Id))
        {
            // SetError runs before SetRequestData so subclasses can set error text before
            // rendering the request.
            this.SetError();
            this.SetRequestData();
        }

        // Hide the Progress ring when intiating the viewmodel
        IsProgressRingVisible = false;
    }

    /// <inheritdoc/>
    public virtual void HandleNavigatingFrom(NavigatingFromEventArgs e)
    {
        // Pairs with the registration in HandleNavigatedTo; without it a page left behind would
        // keep handling queue messages.
        HubMessageQueue.UnregisterMessageHandler(this);
    }

    /// <summary>
    /// method to send response to client platform.
    /// </summary>
    /// <param name="response">The payload to be sent as response.</param>
    /// <typeparam name="T">Type of the response payload.</typeparam>
    protected void SendResponse<T>(T response)
    {
        // The error is cleared even when there is no request id and nothing is sent.
        ErrorTextVisible = false;
        ErrorText = string.Empty;
        if (!string.IsNullOrEmpty(this.Request_Id))
        {
            try
            {
                // A failing send is logged and swallowed, so callers get no signal that the
                // response was lost.
                HubMessageQueue.SendResponse(this.Request_Id, response);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(SendResponse));
            }
        }
    }

    /// <summary>
    /// Method to send message to view.
    /// </summary>
    /// <param name="requestId">Request Id to render on page.</param>
    public virtual void SendMessageToView(string requestId)
    {
        // Unlike HandleNavigatedTo, the id is taken as given and the hooks run even for a null or
        // empty id.
        this.Request_Id = requestId;

        // Set Error
        this.SetError();
        this.SetRequestData();

        // Change state of progress ring
        IsProgressRingVisible = false;
    }

    /// <summary>
    /// Get's the action bar parameter keys and values.
    /// </summary>
    /// <param name="parameterKey">Parameter key name.</param>
    /// <typeparam name="T">Generic type, value of specified parameter key.</typeparam>
    protected T GetNavParameterValue<T>(string parameterKey)
    {
        // Returns default(T) when parameters are absent or the key is missing, e.g. null for
        // string or false for bool.
        if (this.navigationParameters != null &&
            this.navigationParameters.ContainsKey(parameterKey))
        {
            return this.navigationParameters.GetValue<T>(parameterKey);
        }

        return default(T);
    }

    /// <summary>
    /// Set The error text.
    /// </summary>
    protected internal virtual void SetError()
    {
    }

    /// <summary>
    /// Used to notify child classes that a request is being delivered for the leading page.
    ///
    /// Subclasses can rely on this call to start requests rendering on screen.
    /// </summary>
    protected virtual void SetRequestData()
    {
    }

    /// <summary>
    /// Use this method to implement any HubViewModels specific logic that has to executed prior to navigation from the leaf page.
    /// </summary>
    /// <returns>
    /// Returns a Task so developers can await must succeed pre-navigation logic.
    /// </returns>
    public virtual Task PreviewNavigationFrom()
    {
        Logger.LogInformation("PreviewNavigatingFrom Page : {@page}", this);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Method used to register PageNavigationAware experience.
    /// </summary>
    /// <param name="experience"> registered Experience </param>
    protected virtual void RegisterForPageNavigationAwareExperience(Experience experience)
    {
        if (experience is not null)
        {
            // Lets the experience call back into this page for navigation; a null experience is
            // ignored.
            experience.PageNavigationHelper = this;
        }
    }
}
