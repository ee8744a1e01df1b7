using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// The weblink launch service.
    /// </summary>
    public class WeblinkLaunchService : IWeblinkLaunchService
    {
        private readonly ILauncherService launcherService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WeblinkLaunchService"/> class.
        /// </summary>
        /// <param name="launcherService">The launcher service.</param>
        public WeblinkLaunchService(ILauncherService launcherService)
        {
            Validator.ValidateObject(launcherService, nameof(launcherService));

            this.launcherService = launcherService;
        }

        /// <inheritdoc/>
        public async Task LaunchWeblinkAsync(string weblinkUrl)
        {
            // Opens the address exactly as given, without adding a token; new Uri throws on a
            // relative or malformed address.
            await this.launcherService.LaunchUriAsync(new Uri(weblinkUrl)).ConfigureAwait(false);
        }
    }
}
