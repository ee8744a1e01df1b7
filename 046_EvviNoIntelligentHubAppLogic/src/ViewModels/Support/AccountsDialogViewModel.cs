using System;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Support;

/// <summary>
/// Class that represents the accounts, profile dialog.
/// </summary>
public class AccountsDialogViewModel : ObservableObject, IDisposable
{
    private bool isDisposed;
    private string userName;
    private string userEmail;
    private string userAvatar;
    private string userAccType;
    private string version;

    /// <summary>
    /// Initializes a new instance of the <see cref="AccountsDialogViewModel"/> class.
    /// </summary>
    /// <param name="logger">Instance of logger.</param>
    /// <param name="uiDispatcher">Instance of UI dispatcher.</param>
    /// <param name="messenger">Instance of messenger.</param>
    /// <param name="appSettings">Instance of app-settings.</param>
    /// <param name="resourceLoader">Instance of resource loader.</param>
    /// <param name="packageInfo">Instance of package info.</param>
    public AccountsDialogViewModel(
        ILogger<AccountsDialogViewModel> logger,
        IUIDispatcher uiDispatcher,
        IMessenger messenger,
        IAppSettings appSettings,
        IResourceLoader resourceLoader,
        IPackageInfo packageInfo)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
        Validator.ValidateObject(messenger, nameof(messenger));
        Validator.ValidateObject(appSettings, nameof(appSettings));
        Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
        Validator.ValidateObject(packageInfo, nameof(packageInfo));

        this.logger = logger;
        UiDispatcher = uiDispatcher;
        Messenger = messenger;
        AppSettings = appSettings;
        ResourceLoader = resourceLoader;
        PackageInfo = packageInfo;

        // The dialog can be closed from elsewhere by sending CloseAccountDialogEvent; this stays
        // active until Dispose.
        Messenger.Register<AccountsDialogViewModel, CloseAccountDialogEvent>(this, (that, closeAccountDialog) =>
        {
            this.CloseDialog();
        });
        // User details and version are read once at construction, so later settings changes do not
        // refresh an open dialog.
        this.RetrieveUserDetails();
        this.SetVersion();
    }

    /// <summary>
    /// Event used to notify to close the optin slider or the UI dialog.
    /// </summary>
    public event EventHandler OnCloseDialog;

    /// <summary>
    /// Gets or sets the username.
    /// </summary>
    public string UserName
    {
        get => userName;
        set => UiDispatcher.SafeAction(() => SetProperty(ref userName, value));
    }

    /// <summary>
    /// Gets or sets the user email.
    /// </summary>
    public string UserEmail
    {
        get => userEmail;
        set => UiDispatcher.SafeAction(() => SetProperty(ref userEmail, value));
    }

    /// <summary>
    /// Gets or sets the user avatar.
    /// </summary>
    public string UserAvatar
    {
        get => userAvatar;
        set => UiDispatcher.SafeAction(() => SetProperty(ref userAvatar, value));
    }

    /// <summary>
    /// Gets or sets the user account type.
    /// </summary>
    public string UserAccountType
    {
        get => userAccType;
        set => UiDispatcher.SafeAction(() => SetProperty(ref userAccType, value));
    }

    /// <summary>
    /// Gets or sets the version of the app-experience.
    /// </summary>
    public string Version
    {
        get => version;
        set => UiDispatcher.SafeAction(() => SetProperty(ref version, value));
    }

    /// <summary>
    /// Gets the GDPR privacy command.
    /// </summary>
    public ICommand PrivacyCommand
    {
        // A new command is created on every read of the property.
        get => new RelayCommand(PrivacyClicked);
    }

    /// <summary>
    /// Gets the close command.
    /// </summary>
    public ICommand CloseCommand
    {
        get => new RelayCommand(CloseDialog);
    }

    /// <summary>
    /// Gets the Ui Dispatcher.
    /// </summary>
    public IUIDispatcher UiDispatcher { get; }

    /// <summary>
    /// Gets the resource loader.
    /// </summary>
    public IResourceLoader ResourceLoader { get; }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    private ILogger<AccountsDialogViewModel> logger { get; }

    /// <summary>
    /// Gets the app-settings.
    /// </summary>
    private IAppSettings AppSettings { get; }

    /// <summary>
    /// Gets the package info.
    /// </summary>
    private IPackageInfo PackageInfo { get; }

    /// <summary>
    /// Gets the messenger.
    /// </summary>
    private IMessenger Messenger { get; }

    /// <summary>
    /// Retrieves the user details from the application state and sets on the UI.
    /// </summary>
    private void RetrieveUserDetails()
    {
        // With no first or last name this gives a single space, which the whitespace check below
        // treats as empty.
        var name = AppSettings?.UserData?.FirstName + " " + AppSettings?.UserData?.LastName;
        // Falls back first to UserName, then to the localized account label, so a visible name is
        // always set.
        name = string.IsNullOrWhiteSpace(name) ? AppSettings?.UserData?.UserName : name;
        // ResourceLoader is used without a null check; the constructor validation is what ensures
        // it is set.
        UserName = string.IsNullOrWhiteSpace(name) ? ResourceLoader.GetLocalizedString("NavAccount/Text") : name;
        UserAvatar = AppSettings?.UserData?.Avatar;
        UserEmail = AppSettings?.UserData?.Email;
        UserAccountType = AppSettings?.UserData?.AccountType;
    }

    /// <summary>
    /// Sets the version of the application.
    /// </summary>
    private void SetVersion()
    {
        try
        {
            System.Version _version;
            this.Version = System.Version.TryParse(PackageInfo.ApplicationVersion, out _version) ? (_version.Major + "." + string.Format("{0:00}", _version.Minor)) : PackageInfo.ApplicationVersion;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(SetVersion));
        }
    }

    /// <summary>
    /// Method executed when the GDPR privacy is clicked, to navigate to gdpr page.
    /// </summary>
    private void PrivacyClicked()
    {
        // The dialog is closed before navigating so it does not stay over the privacy page.
        CloseDialog();
        HubExperiences.GdprPage.Navigate();
    }

    /// <summary>
    /// Method to close this dialog.
    /// </summary>
    private void CloseDialog()
    {
        OnCloseDialog?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Dispose the stuff here, if any.
    /// </summary>
    /// <param name="disposing">Parameter indicates if called explicitly or implicitly.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (!this.isDisposed)
        {
            // Unregistering only on an explicit Dispose; the flag stops a second Dispose from
            // unregistering twice.
            if (disposing)
            {
                Messenger.Unregister<CloseAccountDialogEvent>(this);
            }

            this.isDisposed = true;
        }
    }

    /// <summary>
    /// Implemented the IDisposable interface.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
