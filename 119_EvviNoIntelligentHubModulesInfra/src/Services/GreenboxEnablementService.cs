/*
 * Resolves whether the Greenbox catalog is enabled for the tenant and spreads that decision to
 * AppSettings, messenger subscribers and stored hub configuration. DetermineGreenboxEnablement
 * compares the resolved flag with the one already in AppSettings. It goes through
 * EnableOrDisableGreenbox only when the flag changed or a reload is forced; otherwise it just
 * refreshes entitlements and the view while the catalog stays on. The onboarding pair enters
 * full-screen mode on show, and leaves it on completion only when UserSid is set.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Events;
using EvviNo.IntelligentHub.Storage.Contract;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services;
public class GreenboxEnablementService : IGreenboxEnablementService
{
    private readonly IAppVolumesService appVolumesService;

    public GreenboxEnablementService(ILogger<GreenboxEnablementService> logger,
     IAppSettings appSettings,
     IMessenger messenger,
     ITenantCustomizationService featureCustomizationService,
     IBrandingService brandingService,
     IAccountDetailService accountDetailService, 
     IHubConfigurationsService hubConfigurationsService,
     IAppVolumesService appVolumesService)
     
    {
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(appSettings, nameof(appSettings));
        Validator.ValidateObject(messenger, nameof(messenger));
        Validator.ValidateObject(featureCustomizationService, nameof(featureCustomizationService));
        Validator.ValidateObject(brandingService, nameof(brandingService));
        Validator.ValidateObject(accountDetailService, nameof(accountDetailService));
        Validator.ValidateObject(hubConfigurationsService, nameof(hubConfigurationsService));

        this.logger = logger;
        AppSettings = appSettings;
        Messenger = messenger;
        FeatureCustomizationService = featureCustomizationService;
        BrandingService = brandingService;
        AccountDetailService = accountDetailService;
        HubConfigurationsService = hubConfigurationsService;
        this.appVolumesService = appVolumesService;
    }
    private ILogger<GreenboxEnablementService> logger { get; }

    private IAppSettings AppSettings { get; }

    private IMessenger Messenger { get; }

    private IBrandingService BrandingService { get; }

    private ITenantCustomizationService FeatureCustomizationService { get; }

    private IAccountDetailService AccountDetailService { get; }

    public IHubConfigurationsService HubConfigurationsService { get; }

    /// <summary>
    /// A null customization response ends the call with no setting changed, no event sent and
    /// nothing written to hub configuration.
    /// </summary>
    public async Task DetermineGreenboxEnablement(bool forceReload)
    {
        var featureCustomizationInfoResponse =
            await FeatureCustomizationService.GetTenantCustomizationInfoAsync().ConfigureAwait(false);
        if (featureCustomizationInfoResponse == null)
        {
            return;
        }
        // A missing HubCatalogEnabled falls back to AppSettings.FallbackGbEnabled, so a null
        // tenant value with a fallback of true resolves to true.
        var isGbCatalogEnabled =
            featureCustomizationInfoResponse.HubCatalogEnabled ??
            AppSettings.FallbackGbEnabled;
        // The comparison runs before the assignment below overwrites the stored flag. For example,
        // stored true and resolved false counts as a change, which leads to DisableGreenbox.
        var changeInEnablement = AppSettings.IsGreenboxEnabled != isGbCatalogEnabled;
        AppSettings.IsGreenboxEnabled = isGbCatalogEnabled;

        logger.LogCritical("Enable Gb: {isGbCatalogEnabled}", isGbCatalogEnabled);
        // Account details are queued on the thread pool and not awaited, whereas branding is
        // awaited before the enable decision.
        InvokeAccountDetails();
        await InvokeTemplateBranding().ConfigureAwait(false);
        if (forceReload || changeInEnablement)
        {
            await EnableOrDisableGreenbox(isGbCatalogEnabled).ConfigureAwait(false);
        }
        else
        {
            // When the flag is unchanged and no reload is forced, a flag that stays true reloads
            // entitlements and the view, and a flag that stays false sends nothing.
            if (isGbCatalogEnabled)
            {
                Messenger.Send(new LoadEntitlementsEvent(true));
                Messenger.Send(new ReloadViewEvent());
            }
        }

        // The resolved flag is written under the key CatalogEnabled on every path that got past
        // the null check.
        await HubConfigurationsService.SetConfigurationData("CatalogEnabled", isGbCatalogEnabled).ConfigureAwait(false);
    }

    /// <summary>
    /// Clears the flag first, then awaits an account details refresh, and only after that announces
    /// GreenboxEnabledEvent(false) to subscribers.
    /// </summary>
    public async Task DisableGreenbox()
    {
        AppSettings.IsGreenboxEnabled = false;
        await AccountDetailService.GetAccountDetailsData().ConfigureAwait(false);
        Messenger.Send(new GreenboxEnabledEvent(false));
    }

    public void ShowPostEnrollmentOnboarding()
    {
        InvokeTemplateBranding();
        Messenger.Send(new SwitchFullScreenModeEvent(true));
        Messenger.Send(new PostEnrollmentOnboardingEvent());
    }

    public void CompletedPostEnrollmentOnboarding()
    {
        // With a blank UserSid the viewed flag is not stored and full-screen mode is left as it
        // is.
        if (!string.IsNullOrWhiteSpace(AppSettings.UserSid))
        {
            // For supporting OOBE flow, we have to maintain separate flag for multiple user login.
            AppSettings.PeoAlreadyViewed = true;
            // The key joins the property name and the UserSid, so a UserSid of abc yields
            // PeoAlreadyViewed_abc, giving each user a separate record.
            var dataName = $"{nameof(AppSettings.PeoAlreadyViewed)}_{AppSettings.UserSid}";
            HubConfigurationsService.SetConfigurationData(dataName, true).ConfigureAwait(false);
            logger.LogDebug("Setting {dataName} to true", dataName);
            Messenger.Send(new SwitchFullScreenModeEvent(false));
        }
        else
        {
            logger.LogDebug($"Not setting {nameof(AppSettings.PeoAlreadyViewed)} flag for current user as user sid is null");
        }
    }

    private async Task EnableOrDisableGreenbox(bool enable)
    {
        if (enable)
        {
            // The appVolumesService check is awaited before the enable events go out.
            await appVolumesService.CheckAppVolumesEnabledAsync().ConfigureAwait(false);
            EnableGreenbox();
        }
        else
        {
            await DisableGreenbox().ConfigureAwait(false);
        }
    }
    private void EnableGreenbox()
    {
        Messenger.Send(new GreenboxEnabledEvent(true));
        Messenger.Send(new ReloadViewEvent());
    }

    private async Task InvokeTemplateBranding()
    {
        await BrandingService.GetBrandingAsync().ConfigureAwait(false);
    }

    private void InvokeAccountDetails()
    {
        Task.Run(() => AccountDetailService.GetAccountDetailsData());
    }
}
