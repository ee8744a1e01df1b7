/*
 * Posts a batch of device resource actions to the management server's devices gateway and returns
 * the per-resource results the server sends back. The device settings supply the host, user and
 * device IDs for the URL, and an access token goes in the request body. The POST runs inside two
 * Polly retry policies, one for transient failures and one for throttling. Every failure path,
 * whether a non-success status or an exception, is logged and ends in a failed result with an
 * empty list, so callers never get null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using Polly;

namespace EvviNo.Hub.DeviceManagementResources.DeviceResourceAction
{
	public class DeviceResourceActionHelper : IDeviceResourceActionHelper
	{
		private readonly IUemSecureRestClient restClient;
		private readonly IDeviceSettingsProvider deviceSettingsProvider;
		private readonly ILogger<DeviceResourceActionHelper> logger;
		private readonly IAccessTokenProvider accessTokenProvider;

		public DeviceResourceActionHelper(IUemSecureRestClient restClient, IDeviceSettingsProvider deviceSettingsProvider, ILogger<DeviceResourceActionHelper> logger, IAccessTokenProvider accessTokenProvider)
		{
			this.restClient = restClient;
			this.deviceSettingsProvider = deviceSettingsProvider;
			this.logger = logger;
			this.accessTokenProvider = accessTokenProvider;
		}

		/// <summary>
		/// Resolves settings and a token first, then builds both retry policies, then sends. The
		/// URL and token are fixed for all retries of this call.
		/// </summary>
		public async Task<Result<List<Entities.DeviceResourceAction>>> AddDeviceResourceAction(List<DeviceResourceActionModel> deviceResourceActionList)
		{
			var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
			var uri = $@"https://{deviceSettings.HostName}/devicesgateway/users/{deviceSettings.UserUuid}/devices/" + $@"{deviceSettings.DeviceId}" + $@"/device-actions";
			var deviceResourceActionRequestModel = new DeviceResourceActionsRequestModel
			{
				Resources = deviceResourceActionList,
				AccessToken = (await accessTokenProvider.GetTokenAsync().ConfigureAwait(false))?.Token
			};

			// Both retry callbacks only log the status code, URL, delay and attempt number. They
			// return a completed task and never change the retry decision.
			var transientRetryPolicy = HubRetryPolicy.GetTransientRetryPolicy(
				(DelegateResult<HttpResponseMessage> result, TimeSpan timespan, int retryAttempt, Polly.Context context) =>
				{
					logger.LogWarning(
						"Adding resource actions failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
						result?.Result?.StatusCode,
						uri,
						timespan.TotalMilliseconds,
						retryAttempt);

					return Task.CompletedTask;
				}, 15000);
			var tooManyRequestsRetryPolicy = HubRetryPolicy.GetTooManyRequestsRetryPolicy(
				(DelegateResult<HttpResponseMessage> result, TimeSpan timespan, int retryAttempt, Polly.Context context) =>
				{
					logger.LogWarning(
						"Adding resource actions failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
						result?.Result?.StatusCode,
						uri,
						timespan.TotalMilliseconds,
						retryAttempt);

					return Task.CompletedTask;
				});
			HttpResponseMessage deviceResourceActionHttpResponseMessage = null;
			try
			{
				// The transient policy is the outer one and wraps the too-many-requests policy.
				// Each transient attempt therefore runs its own full round of throttling retries
				// before the outer policy decides whether to retry.
				deviceResourceActionHttpResponseMessage = await transientRetryPolicy.WrapAsync(tooManyRequestsRetryPolicy).ExecuteAsync(() =>
					restClient.PostAsJsonAsync(uri, deviceResourceActionRequestModel));

				// This is reached only once the policies have stopped retrying, so the status here
				// is the final one.
				if (!deviceResourceActionHttpResponseMessage.IsSuccessStatusCode)
				{
					logger.LogError("Error adding resource actions. actions : {@Actions}, HttpStatusCode : {HttpStatusCode}, Content : {@Content}",
						deviceResourceActionList, deviceResourceActionHttpResponseMessage?.StatusCode,
						deviceResourceActionHttpResponseMessage?.Content);

					return Result.Fail(new List<Entities.DeviceResourceAction>());
				}

				// A successful response whose body fails to parse throws here and lands in the
				// catch below.
				return Result.Ok(await deviceResourceActionHttpResponseMessage.ReadAsJsonAsync<List<Entities.DeviceResourceAction>>());
			}
			catch (Exception e)
			{
				// The response may still be null here if the exception came before any response
				// was assigned, so the null-conditionals keep logging from throwing.
				logger.LogError(e, "Error adding resource actions. actions : {@Actions}, HttpStatusCode : {HttpStatusCode}, Content : {@Content}",
					deviceResourceActionList, deviceResourceActionHttpResponseMessage?.StatusCode,
					deviceResourceActionHttpResponseMessage?.Content);
			}

			return Result.Fail(new List<Entities.DeviceResourceAction>());
		}
	}
}
