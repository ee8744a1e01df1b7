/*
 * Drives a native sign-in step of enrollment: SetRequestData looks up enrollment fields through
 * TryGetFieldValue and uses them to start branding, show a login hint, ask for email, show a
 * captcha and hide the password box. The user then fills the bound properties, and the sign-in
 * command packs every non-empty value into an EnrollmentResponse passed to SendResponse, while
 * cancel sends a Cancel action. Every property setter runs through UiDispatcher.SafeAction before
 * raising change notification. The enrollmentStep field set in SetRequestData decides both whether
 * a password is required and which response is built, so SetRequestData has to run before sign-in.
 */
using System;
using EvviNo.Hub.HubApi.Enrollment;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Utils;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using Helper = EvviNo.IntelligentHub.App.Logic.Utils.Helper;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;

public class NativeLoginPageViewModel : EnrollmentViewModelBase
{
    /// <summary>
    /// Backing fields for the text properties; their getters turn an empty string into null, so the
    /// UI and the response builders see null rather than "".
    /// </summary>
    internal string PasswordValue;
    internal string Username;
    internal string CaptchaTextValue;
    internal string EmailUsernameValue;
    internal string EmailAddressValue;
    private bool passwordTextVisible = true;
    private string captchaImage;
    private bool captchaTextVisible;
    private string loginHint = string.Empty;
    private bool promptEmail;
    private string loginHintLinkColor;
    private bool loginHintVisible;
    /// <summary>
    /// Holds the enum's default value until SetRequestData assigns it; EnableSignin and
    /// OnClickOfSignIn both branch on it.
    /// </summary>
    private EnrollmentStep enrollmentStep;

    /// <summary>
    /// Only the two dependencies kept by this class are checked here; the rest go to the base
    /// constructor.
    /// </summary>
    public NativeLoginPageViewModel(ILogger<NativeLoginPageViewModel> logger, IResourceLoader resourceLoader, IHubMessageQueue hubMessageQueue, IUIDispatcher uiDispatcher, IWsEndpoints wsEndpoints, IBrandingService brandingService) : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
    {
        Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
        Validator.ValidateObject(brandingService, nameof(brandingService));
        WsEndpoints = wsEndpoints;
        BrandingService = brandingService;
        SignInClicked = new RelayCommand(OnClickOfSignIn);
        CancelClicked = new RelayCommand(OnCancelClickedCommand);
    }
    private IWsEndpoints WsEndpoints { get; }
    private IBrandingService BrandingService { get; }

    /// <summary>
    /// Joins two localized strings with a space, the field label and the "Optional" placeholder,
    /// using keys of the form "Name/Property".
    /// </summary>
    public string EmailUserNameOptionalAccessbilityName
    {
        get
        {
            return ResourceLoader.GetLocalizedString("EmailUsername" + "/" + "Text") + " " + ResourceLoader.GetLocalizedString("Optional" + "/" + "PlaceholderText");
        }
    }

    public string EmailUserAddressOptionalAccessbilityName
    {
        get
        {
            return ResourceLoader.GetLocalizedString("EmailUserAddress" + "/" + "Text") + " " + ResourceLoader.GetLocalizedString("Optional" + "/" + "PlaceholderText");
        }
    }

    /// <summary>
    /// An empty password reads back as null; the setter also re-raises EnableSignin because that
    /// value depends on Password.
    /// </summary>
    public string Password
    {
        get => !string.IsNullOrEmpty(PasswordValue) ? PasswordValue : null;

        set => UiDispatcher.SafeAction(() =>

        {
            SetProperty(ref PasswordValue, value, nameof(Password));
            OnPropertyChanged(nameof(EnableSignin));
        });
    }

    /// <summary>
    /// Raised at the end of SetRequestData, and only when the display-login-hint field was present.
    /// </summary>
    public event EventHandler PageLoaded;

    public RelayCommand SignInClicked { get; set; }

    public RelayCommand CancelClicked { get; set; }

    public string LoginHintLinkColor
    {
        get => loginHintLinkColor;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref loginHintLinkColor, value, nameof(LoginHintLinkColor));
        });
    }

    public string CaptchaText
    {
        get => !string.IsNullOrEmpty(CaptchaTextValue) ? CaptchaTextValue : null;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref CaptchaTextValue, value, nameof(CaptchaText));
        });
    }

    public string EmailUsername
    {
        get => !string.IsNullOrEmpty(EmailUsernameValue) ? EmailUsernameValue : null;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref EmailUsernameValue, value, nameof(EmailUsername));
        });
    }

    public string EmailAddress
    {
        get => !string.IsNullOrEmpty(EmailAddressValue) ? EmailAddressValue : null;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref EmailAddressValue, value, nameof(EmailAddress));
        });
    }

    public string CaptchaImage
    {
        get => !string.IsNullOrEmpty(captchaImage) ? captchaImage : null;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref captchaImage, value, nameof(CaptchaImage));
        });
    }

    public bool CaptchaTextVisible
    {
        get => captchaTextVisible;
        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref captchaTextVisible, value, nameof(CaptchaTextVisible));
        });
    }

    public bool PasswordTextVisible
    {
        get => passwordTextVisible;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref passwordTextVisible, value, nameof(PasswordTextVisible));
        });
    }

    public bool PromptEmail
    {
        get => promptEmail;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref promptEmail, value, nameof(PromptEmail));
        });
    }

    /// <summary>
    /// For LbusExistingUser only a user name is needed, so UserName "a" with no password gives
    /// true; for any other step both must be non-empty, so the same input gives false.
    /// </summary>
    public bool EnableSignin => enrollmentStep == EnrollmentStep.LbusExistingUser ? (!string.IsNullOrEmpty(UserName)) : (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password));

    public string UserName
    {
        get => !string.IsNullOrEmpty(Username) ? Username : null;

        // Re-raises EnableSignin for the same reason as the Password setter.
        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref Username, value, nameof(UserName));
            OnPropertyChanged(nameof(EnableSignin));
        });
    }

    public string LoginHint
    {
        get => loginHint;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref loginHint, value, nameof(LoginHint));
        });
    }

    public bool LoginHintVisible
    {
        get => loginHintVisible;

        set => UiDispatcher.SafeAction(() =>
        {
            SetProperty(ref loginHintVisible, value, nameof(LoginHintVisible));
        });
    }

    /// <summary>
    /// Runs the page setup from enrollment fields; each block acts only when its field is found, so
    /// a field that is absent leaves the property at its current value.
    /// </summary>
    protected override void SetRequestData()
    {
        // Branding runs only when none is applied yet and a branding URL is supplied; the endpoint
        // is updated before ApplyBranding starts the fetch.
        if (!BrandingService.IsBrandingApplied && TryGetFieldValue(EnrollmentField.EnrollmentBrandingURL, out string envScoutUrl))
        {
            WsEndpoints.GreenBoxUrl = envScoutUrl;
            ApplyBranding();
        }

        // found is kept because it later gates PageLoaded as well as the hint visibility.
        bool found = TryGetFieldValue(EnrollmentField.EnrollmentDisplayLoginHint, out string isHint);
        if (found)
        {
            // A value that fails to parse, such as "yes", counts as false and hides the hint.
            LoginHintVisible = bool.TryParse(isHint, out bool displayLoginHint) && displayLoginHint;
        }

        // The hint text is read only when the hint is to be shown.
        if (LoginHintVisible && TryGetFieldValue(EnrollmentField.EnrollmentLoginHint, out string loginHintText))
        {
            LoginHint = loginHintText;
        }

        if (TryGetFieldValue(EnrollmentField.EnrollmentPromptForEmail, out string hasEmail))
        {
            PromptEmail = bool.TryParse(hasEmail, out bool isPromptEmail) && isPromptEmail;
        }

        // The field value is passed unchanged as the image, and its presence alone shows the
        // captcha text box.
        if (TryGetFieldValue(EnrollmentField.EnrollmentCaptcha, out string captcha))
        {
            CaptchaImage = captcha;
            CaptchaTextVisible = true;
        }

        enrollmentStep = GetEnrollmentStep();

        if (enrollmentStep == EnrollmentStep.LbusExistingUser)
        {
            // For an existing user only the user name is asked for, matching EnableSignin and
            // CreateLBUSResponse.
            PasswordTextVisible = false;
        }
        if (PageLoaded != null && found)
        {
            PageLoaded(this, new EventArgs());
        }
    }

    private void ApplyBranding()
    {
        // The task is not awaited, so SetRequestData carries on at once and any failure of the
        // fetch is not seen here.
        Task.Run(() => BrandingService.GetBrandingAsync());
    }

    private void OnCancelClickedCommand()
    {
        // The progress ring is shown before the response is sent.
        IsProgressRingVisible = true;
        SendResponse(new EnrollmentResponse()
        {
            Step = EnrollmentStep.EvviNoUemLogin,
            Action = StepAction.Cancel
        });
    }

    private void OnClickOfSignIn()
    {
        // The email is checked only if one was entered; an invalid one shows the error and returns
        // before the progress ring is shown or anything is sent.
        if (!string.IsNullOrEmpty(EmailAddress) && !Helper.IsValidEmailAddress(EmailAddress))
        {
            ErrorText = ResourceLoader.GetLocalizedString(LocalizedResourceKeys.InvalidEmail);
            ErrorTextVisible = true;
            return;
        }
        IsProgressRingVisible = true;
        // The step recorded in SetRequestData picks the response: an existing user sends only the
        // user name, every other step sends the full login data.
        if (enrollmentStep == EnrollmentStep.LbusExistingUser)
        {
            SendResponse(CreateLBUSResponse());
            return;
        }
        SendResponse(CreateUEMLoginResponse());
    }

    /// <summary>
    /// Builds a Next response for the UEM login step, adding one data field for each of user name,
    /// password, email user name, email address and captcha text that is non-empty; empty inputs
    /// are left out rather than sent blank.
    /// </summary>
    private EnrollmentResponse CreateUEMLoginResponse()
    {
        EnrollmentResponse enrollmentResponse = new()
        {
            Step = EnrollmentStep.EvviNoUemLogin,
            Action = StepAction.Next
        };
        if (!string.IsNullOrEmpty(UserName))
        {
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            { Field = EnrollmentField.EnrollmentUsername, FieldValue = UserName });
        }
        if (!string.IsNullOrEmpty(Password))
        {
            enrollmentResponse.DataField.Add(new EnrollmentDataField() 
            { Field = EnrollmentField.EnrollmentPassword, FieldValue = Password });
        }
        if (!string.IsNullOrEmpty(EmailUsername))
        {
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            {
                Field = EnrollmentField.EnrollmentEmailUserName,
                FieldValue = EmailUsername
            });
        }
        if (!string.IsNullOrEmpty(EmailAddress))
        {
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
                { Field = EnrollmentField.EnrollmentEmailAddress,
                FieldValue = EmailAddress});
        }
        if (!string.IsNullOrEmpty(CaptchaText))
        {
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            { Field = EnrollmentField.EnrollmentCaptcha, FieldValue = CaptchaText });
        }
        return enrollmentResponse;
    }

    /// <summary>
    /// Builds a Next response for the existing-user step that carries at most the user name.
    /// </summary>
    private EnrollmentResponse CreateLBUSResponse()
    {
        EnrollmentResponse enrollmentResponse = new()
        {
            Step = EnrollmentStep.LbusExistingUser,
            Action = StepAction.Next
        };
        if (!(string.IsNullOrEmpty(UserName)))
        {
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            { Field = EnrollmentField.EnrollmentUsername, FieldValue = UserName });
        }
        return enrollmentResponse;
    }
}
