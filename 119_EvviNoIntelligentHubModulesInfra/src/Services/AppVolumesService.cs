/*
 * Reports whether App Volumes is available and records the answer in the shared app settings. The
 * check is delegated to the App Volumes API, and its result is written to IsAppVolumesEnabled
 * before being returned. As a result, callers and later readers of the setting see the same value.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services;

/// <summary>
/// Service class using the AppVolumesApi to get the required information
/// </summary>
public class AppVolumesService : IAppVolumesService
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AppVolumesService"/> class.
    /// </summary>
    public AppVolumesService(
        ILogger<AppVolumesService> logger,
        IAppSettings appSettings,
        IAppVolumesApi appVolumesApi)
    {
        this.logger = logger;
        AppSettings = appSettings;
        AppVolumesApi = appVolumesApi;
    }

    private ILogger<AppVolumesService> logger { get; }
    private IAppSettings AppSettings { get; }
    private IAppVolumesApi AppVolumesApi { get; }

    #endregion

    #region Public methods and Operators

    public async Task<bool> CheckAppVolumesEnabledAsync()
    {
        try
        {
            bool appVolumesSetting = await AppVolumesApi.CheckAppVolumesAvailabilityAsync().ConfigureAwait(false);
            // The setting is updated before returning, so reading IsAppVolumesEnabled afterwards
            // gives the same value this call returned.
            AppSettings.IsAppVolumesEnabled = appVolumesSetting;
            return appVolumesSetting;
        }
        catch (Exception e)
        {
            // Any failure from the API call, such as a network or parsing error, is treated as
            // unavailable. The setting is forced to false, so it never keeps a stale true after a
            // failed check.
            logger.LogError(e, "Error checking AppVolumes availability. Setting IsAppVolumesEnabled to false.");
            AppSettings.IsAppVolumesEnabled = false;
            return false;
        }
    }

    #endregion
}
