using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// The thin app package launch service.
    /// </summary>
    public class ThinAppPackageLaunchService : ILaunchService, IThinAppPackageService
    {
        private readonly IAppActionApi appActionApi;
        private readonly IEntitlementService entitlementService;
        private readonly IThinappPackageContentDialogService thinappPackageContentDialogService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThinAppPackageLaunchService"/> class.
        /// </summary>
        /// <param name="appActionApi">The app action api.</param>
        /// <param name="entitlementService">The entitlement service.</param>
        /// <param name="thinappPackageContentDialogService">The thinApp dialog box.</param>
        public ThinAppPackageLaunchService(
            IAppActionApi appActionApi,
            IEntitlementService entitlementService,
            IThinappPackageContentDialogService thinappPackageContentDialogService)
        {
            Validator.ValidateObject(appActionApi, nameof(appActionApi));
            Validator.ValidateObject(entitlementService, nameof(entitlementService));
            Validator.ValidateObject(thinappPackageContentDialogService, nameof(thinappPackageContentDialogService));

            this.appActionApi = appActionApi;
            this.entitlementService = entitlementService;
            this.thinappPackageContentDialogService = thinappPackageContentDialogService;
        }

        /// <summary>
        /// Launches an entitlement asynchronously.
        /// </summary>
        /// <param name="appId">The unique app id of the Entitlement which must be launched.</param>
        /// <returns>Returns a <see cref="Task"/> which represents an asynchronous operation.</returns>
        public async Task LaunchEntitlementAsync(string appId)
        {
            // Thin app packages are not launched directly; the entitlement is handed to the
            // content dialog, which presents the package contents.
            var push = await this.entitlementService.GetEntitlementAsync(appId).ConfigureAwait(false);
            // An unknown app id shows no dialog and raises no error.
            if (push != null)
            {
                await this.thinappPackageContentDialogService.ShowAsync(push).ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        public async Task<EntitlementRootobject> FectchThinappsInPackageAsync(string appsInPackageUrl)
        {
            // Passes the address through unchanged; the result is whatever the api returns,
            // including null.
            return await this.appActionApi.FetchThinappsInPackageAsync(appsInPackageUrl).ConfigureAwait(false);
        }
    }
}
