/*
 * Collects telemetry credentials into one IPC response: a refresh token from the token helper, the
 * device UDID, a device ownership number read from the agent settings, and the enrolled user's
 * email read through the DM enrollment handler. Each part is fetched in turn, and a missing token
 * or a missing ownership value does not stop the response from being built.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.MDMRegistration;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.WUA.DorriVel.Telemetry.Interfaces;

namespace EvviNo.WUA.DorriVel.Telemetry;

public class TelemetryCredentialsIpcHandler : ITelemetryCredentialsIpcHandler
{
    /// <summary>
    /// This is the ownership value used when the "DeviceOwnershipId" setting is missing or does not
    /// parse as an integer.
    /// </summary>
    private const int DefaultDeviceOwnership = 4;

    private readonly IUnifiedHandler unifiedHandler;
    private readonly ILogger<TelemetryCredentialsIpcHandler> logger;
    private readonly IAgentSettingBusiness agentSettingBusiness;
    private readonly IDmEnrollmentHandler omaDmDetailsProvider;
    private readonly ITokenHelper tokenHelper;

    public TelemetryCredentialsIpcHandler(IUnifiedHandler unifiedHandler, ILogger<TelemetryCredentialsIpcHandler> logger,
        IAgentSettingBusiness agentSettingBusiness, IDmEnrollmentHandler omaDmDetailsProvider, ITokenHelper tokenHelper)
    {
        Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
        Enforce.NotNull(logger, nameof(logger));
        Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
        Enforce.NotNull(omaDmDetailsProvider, nameof(omaDmDetailsProvider));
        Enforce.NotNull(tokenHelper, nameof(tokenHelper));

        this.unifiedHandler = unifiedHandler;
        this.logger = logger;
        this.agentSettingBusiness = agentSettingBusiness;
        this.omaDmDetailsProvider = omaDmDetailsProvider;
        this.tokenHelper = tokenHelper;
    }

    public async Task<IpcResponse> GetIpcResponseAsync(string? packageId, bool updateLocalRefreshToken = false)
    {
        // The update flag is passed straight to the token helper, so this method does not itself
        // decide whether the local refresh token is updated.
        var token = await this.tokenHelper.GetRefreshTokenAsync(packageId, updateLocalRefreshToken).ConfigureAwait(false);
        // A null token is only logged. The response is still returned with Token set to null, so
        // callers must handle that case.
        if (token == null)
        {
            this.logger.LogWarning("Failed to retrieve telemetry token.");
        }

        var deviceOwnershipSetting = await this.agentSettingBusiness.GetSettingsAsync("DeviceOwnershipId")
                    .ConfigureAwait(false);
        // When the setting is missing, the null-conditional yields null and TryParse fails. For
        // example, "2" gives 2, while null or "abc" gives the default of 4.
        bool isParseSuccessful = int.TryParse(deviceOwnershipSetting?.Value, out var deviceOwnership);
        return new IpcResponse()
        {
            Response = new TelemetryCredentialsIpcResponse()
            {
                Token = token,
                DeviceUdid = await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false),
                DeviceOwnership = isParseSuccessful ? deviceOwnership : DefaultDeviceOwnership,
                EnrolledUserEmail = this.omaDmDetailsProvider.GetEnrolledUserEmailFromRegistry(),
            }
        };
    }
}
