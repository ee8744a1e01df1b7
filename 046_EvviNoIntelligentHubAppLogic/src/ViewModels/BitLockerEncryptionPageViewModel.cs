/*
 * View model for the BitLocker password or PIN prompt. SetRequestData takes the BitlockerPrompt
 * request from the hub message queue by Request_Id, suspends closing of the UI, and fills in the
 * type, minimum length and localized labels. The encrypt command is enabled once both entries are
 * non-empty. OnEncryptClicked then checks them in a fixed order (match, length, digits for Pin,
 * optional complexity) and shows the first error it finds. Otherwise it sends a BitlockerPrompt
 * reply and leaves through HideAndNavigateOut, which lifts the close suspension. Every bindable
 * setter runs through UiDispatcher.SafeAction.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels;

using System;
using System.Globalization;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.HubApi;
using EvviNo.IntelligentHub.App.Logic.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.Hub.Sdk.Validation;
using static EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Experience;
using static EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions.HubMessageQueueExtensions;

public class BitLockerEncryptionPageViewModel : HubViewModelBase
{
    /// <summary>
    /// Limit passed to both repetition checks in IsValidPattern.
    /// </summary>
    private const int PinComplexityLimit = 2;
    
    internal string ConfirmPasswordValue;
    
    internal string PasswordValue;
    
    private string confirmPasswordPinText;
    private bool hideDialog;

    internal string PasswordMinimumLengthValue;
    
    internal string PasswordPinTextValue;
    
    internal BitlockerPromptCommunicationType PasswordTypeValue;
    
    internal string PasswordTypeDescriptionValue;

    public BitLockerEncryptionPageViewModel(
        ILogger<BitLockerEncryptionPageViewModel> logger,
        IUIDispatcher uiDispatcher,
        IHubMessageQueue hubMessageQueue,
        IResourceLoader resourceLoader,
        IAppSettings appSettings)
        : base(logger, uiDispatcher, hubMessageQueue)
    {
        Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
        Validator.ValidateObject(appSettings, nameof(appSettings));

        this.ResourceLoader = resourceLoader;
        this.AppSettings = appSettings;
        this.EncryptCommand = new RelayCommand(this.OnEncryptClicked);
    }

    public string ConfirmPassword
    {
        // Empty is reported as null, so EnableEncrypt and the equality check treat an empty box
        // like an unset one.
        get => !string.IsNullOrEmpty(this.ConfirmPasswordValue) ? this.ConfirmPasswordValue : null;

        set
        {
            this.UiDispatcher.SafeAction(
                () =>
                {
                    this.SetProperty(ref this.ConfirmPasswordValue, value);
                    // Raised by hand because EnableEncrypt is computed and has no setter of its
                    // own to raise the notification.
                    this.OnPropertyChanged(nameof(this.EnableEncrypt));
                });
        }
    }

    public string ConfirmPasswordPinText
    {
        get => this.confirmPasswordPinText;

        set
        {
            this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.confirmPasswordPinText, value));
        }
    }

    public bool EnableEncrypt
    {
        get
        {
            // Uses the getters, which turn empty into null, so each box needs at least one
            // character.
            return !string.IsNullOrEmpty(this.Password) && !string.IsNullOrEmpty(this.ConfirmPassword);
        }
    }

    public RelayCommand EncryptCommand { get; }

    public bool HideDialog
    {
        get => this.hideDialog;

        set
        {
            this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.hideDialog, value));
        }
    }

    public string Password
    {
        get => !string.IsNullOrEmpty(this.PasswordValue) ? this.PasswordValue : null;

        set
        {
            this.UiDispatcher.SafeAction(
                () =>
                {
                    this.SetProperty(ref this.PasswordValue, value);
                    this.OnPropertyChanged(nameof(this.EnableEncrypt));
                });
        }
    }

    public string PasswordMinimumLength
    {
        get => this.PasswordMinimumLengthValue;

        set
        {
            this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.PasswordMinimumLengthValue, value));
        }
    }

    public string PasswordPinText
    {
        get => this.PasswordPinTextValue;

        set
        {
            this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.PasswordPinTextValue, value));
        }
    }

    public BitlockerPromptCommunicationType PasswordType
    {
        get => this.PasswordTypeValue;

        set
        {
            this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.PasswordTypeValue, value));
        }
    }

    public string PasswordTypeDescription
    {
        get => this.PasswordTypeDescriptionValue;

        set
        {
            this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.PasswordTypeDescriptionValue, value));
        }
    }

    /// <summary>
    /// The integer used by the length check; PasswordMinimumLength holds only its formatted display
    /// text.
    /// </summary>
    internal int minimumLength { get; set; }

    internal bool BitlockerPinComplexityEnabled { get; set; }

    private IResourceLoader ResourceLoader { get; }

    private IAppSettings AppSettings { get; }

    protected override void SetRequestData()
    {
        // Set before the request lookup, so closing stays suspended even when no request is found
        // for Request_Id.
        this.AppSettings.SuspendUiClose = true;
        if (this.HubMessageQueue.TryGetRequest(this.Request_Id, out BitlockerPrompt request))
        {
            this.minimumLength = request.MinimumLength;
            this.PasswordType = request.Type;
            this.BitlockerPinComplexityEnabled = request.BitlockerPinComplexityEnabled;
            // Must follow the flag assignment above, because the description key depends on
            // BitlockerPinComplexityEnabled.
            this.PasswordTypeDescription = this.GetPasswordTypeDescription();
            // Only the Password type gets password labels; Pin, OpalPin and any other type get the
            // PIN labels.
            if (this.PasswordType == BitlockerPromptCommunicationType.Password)
            {
                this.PasswordPinText = this.ResourceLoader.GetLocalizedString("Password/Text");
                this.ConfirmPasswordPinText = this.ResourceLoader.GetLocalizedString("BitLockerConfirmPassword/Text");
                // The minimum length fills the localized format string under the current culture,
                // so a format such as 'At least {0}' with 8 gives 'At least 8'.
                this.PasswordMinimumLength = string.Format(CultureInfo.CurrentCulture, this.ResourceLoader.GetLocalizedString("MinimumPasswordLengthText"), this.minimumLength);
                this.AppSettings.SuspendUiReason = "SuspendUiClose/BitlockerPassword";
            }
            else
            {
                this.PasswordPinText = this.ResourceLoader.GetLocalizedString("BitLockerPin/Text");
                this.ConfirmPasswordPinText = this.ResourceLoader.GetLocalizedString("BitLockerConfirmPin/Text");
                this.PasswordMinimumLength = string.Format(CultureInfo.CurrentCulture, this.ResourceLoader.GetLocalizedString("MinimumPasswordLengthText"), this.minimumLength);
                this.AppSettings.SuspendUiReason = "SuspendUiClose/BitlockerPin";
            }
        }
    }

    /// <summary>
    /// Clearing SuspendUiClose and its reason undoes the suspension set in SetRequestData, after
    /// the navigating-from handling and hiding of the dialog and before GoBack.
    /// </summary>
    internal void HideAndNavigateOut()
    {
        this.HandleNavigatingFrom(null);
        this.HideDialog = true;
        this.AppSettings.SuspendUiClose = false;
        this.AppSettings.SuspendUiReason = string.Empty;
        GoBack();
    }

    private void OnEncryptClicked()
    {
        // The ring is shown at once, and every failed check hides it again before returning; on
        // success it stays visible while the page navigates away.
        this.IsProgressRingVisible = true;
        // Ordinal comparison, so case and every character must match.
        if (this.Password != this.ConfirmPassword)
        {
            this.ErrorText = this.ResourceLoader.GetLocalizedString("PasswordsDontMatch");
            this.ErrorTextVisible = true;
            this.IsProgressRingVisible = false;
            return;
        }

        // Length counts UTF-16 characters; with minimumLength 6, '12345' fails and '123456'
        // passes.
        if (this.Password.Length < this.minimumLength)
        {
            this.ErrorText = this.ResourceLoader.GetLocalizedString("MinimumPasswordLengthRequired");
            this.ErrorTextVisible = true;
            this.IsProgressRingVisible = false;
            return;
        }

        // The digit rule applies only to the Pin type; OpalPin and Password skip it.
        if (this.PasswordType == BitlockerPromptCommunicationType.Pin)
        {
            // Only ASCII '0' to '9' count, so other Unicode digits are rejected.
            if (!this.Password.All(c => c >= '0' && c <= '9'))
            {
                this.ErrorText = this.ResourceLoader.GetLocalizedString("PasswordContainDigits");
                this.ErrorTextVisible = true;
                this.IsProgressRingVisible = false;
                return;
            }
        }
        
        // When the flag is set, complexity is checked for passwords and PINs alike, and the type
        // picks the error text.
        if (this.BitlockerPinComplexityEnabled && !this.IsValidPattern(this.Password))
        {
            var localizedErrorKey = this.PasswordType == BitlockerPromptCommunicationType.Password ? "InvalidBitLockerPassword" : "InvalidBitLockerPin";
            this.ErrorText = this.ResourceLoader.GetLocalizedString(localizedErrorKey);
            this.ErrorTextVisible = true;
            this.IsProgressRingVisible = false;
            return;
        }
         
        // The entered value goes in Pin whatever the type, along with the original minimum length
        // and type.
        var response = new BitlockerPrompt
        {
            MinimumLength = this.minimumLength,
            Pin = this.Password,
            Type = this.PasswordType
        };
        this.SendResponse(response);
        this.HideAndNavigateOut();
    }

    /// <summary>
    /// Valid only when neither the repeated-group check nor the sequential-repeat check is true for
    /// PinComplexityLimit.
    /// </summary>
    private bool IsValidPattern(string password)
    {
        return !(Helper.HasGroupRepeatedMoreThanLimit(password, PinComplexityLimit) ||
            Helper.HasSequentialRepeatedCharactersMoreThanLimit(password, PinComplexityLimit));
    }
    
    private string GetPasswordTypeDescription()
    {
        string resourceString;
        // The type and the complexity flag choose one of six resource keys; any type other than
        // Password or OpalPin, Pin included, uses the PIN keys.
        switch (this.PasswordType)
        {
            case BitlockerPromptCommunicationType.Password:
                resourceString = this.BitlockerPinComplexityEnabled ?
                    "BitLockerPasswordTypeComplexity/Text" : "BitLockerPasswordType/Text";
                break;

            case BitlockerPromptCommunicationType.OpalPin:
                resourceString = this.BitlockerPinComplexityEnabled ?
                    "BitLockerEnhancedPinTypeComplexity/Text" : "BitLockerEnhancedPinType/Text";
                break;

            default:
                resourceString = this.BitlockerPinComplexityEnabled ?
                    "BitLockerPinTypeComplexity/Text" : "BitLockerPinType/Text";
                break;
        }

        return this.ResourceLoader.GetLocalizedString(resourceString);
    }
}
