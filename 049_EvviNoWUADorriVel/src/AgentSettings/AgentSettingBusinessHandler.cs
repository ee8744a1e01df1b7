/*
 * Exposes the agent settings store through hub request handlers. OnStartup registers Get, Set and
 * Delete handlers. Each handler reads the setting name from the HubMessage Name, calls the
 * settings business layer and maps the outcome to a MessageStatus on a new HubResponse. A null
 * message gives BadRequest. An exception is logged and returned as BadRequest with the exception
 * message, so no handler throws to the hub client.
 */
using LanvaRenAgentSetting = Core.Model.AgentSettingModel;
using LanvaRenAgentSettingBusiness = Core.Business.IAgentSettingBusiness;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using static EvviNo.Hub.Sdk.ClientPlatform.Client.ClientExtensions;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common;

namespace EvviNo.WUA.DorriVel.AgentSettings
{

    public class AgentSettingBusinessHandler : ClientPluginBase, IWin32Agent
    {
        private readonly LanvaRenAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<AgentSettingBusinessHandler> logger;

        public AgentSettingBusinessHandler(LanvaRenAgentSettingBusiness agentSettingBusiness, ILogger<AgentSettingBusinessHandler> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// The plugin name is the class name, "AgentSettingBusinessHandler".
        /// </summary>
        public string Name => nameof(AgentSettingBusinessHandler);


        public override async Task OnStartup(IClient client)
        {
            // The base startup is awaited first, so the client is fully set up before any handler
            // is registered.
            await base.OnStartup(client).ConfigureAwait(false);

            // The three registrations run concurrently, and OnStartup fails if any of them fails.
            // The request names come from the model type name, so AgentSettingModel gives
            // "GetAgentSettingModel", "SetAgentSettingModel" and "DeleteAgentSettingModel".
            await Task
                .WhenAll(client.RegisterRequestHandlerAsync(this, $"Get{typeof(LanvaRenAgentSetting).Name}", this.GetSettingAsync),
                        client.RegisterRequestHandlerAsync(this, $"Set{typeof(LanvaRenAgentSetting).Name}", this.SetSettingAsync),
                        client.RegisterRequestHandlerAsync(this, $"Delete{typeof(LanvaRenAgentSetting).Name}", this.DeleteSettingAsync)
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the core agent setting
        /// </summary>
        /// <param name="hubMessage"></param>
        /// <returns></returns>
        public async Task<HubResponse> GetSettingAsync(HubMessage hubMessage)
        {
            var response = new HubResponse();

            // Without a message there is no setting name to look up, so the request is rejected
            // before the store is touched.
            if (hubMessage == null)
            {
                this.logger.LogError("Hub message is null");
                response.Status = MessageStatus.BadRequest;
                return response;
            }

            // The message is known to be non-null here, so this is simply its Name, used as the
            // setting key.
            var setting = hubMessage?.Name;

            try
            {
                var setttingExist = await this.agentSettingBusiness.GetSettingsAsync(setting)
                                              .ConfigureAwait(false);

                // A null result means the setting does not exist; the response then carries
                // NotFound and no content.
                if (setttingExist is null)
                {
                    response.Status = MessageStatus.NotFound;
                    return response;
                }

                response.Status = MessageStatus.Ok;
                // Only the setting's Value is returned, converted to hub data by
                // Helpers.ToHubData.
                response.Content = Helpers.ToHubData(setttingExist.Value);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Failed to fetch setting: {settingName}", setting);
                // Store failures are reported as BadRequest, not as a server error, and the
                // exception text goes back to the caller in ErrorMessage.
                response.Status = MessageStatus.BadRequest;
                response.ErrorMessage = e.Message;
            }

            return response;
        }

        /// <summary>
        /// Sets the settings value which must be persistence, if not found then will add new record
        /// </summary>
        /// <param name="hubMessage"></param>
        /// <returns></returns>
        public async Task<HubResponse> SetSettingAsync(HubMessage hubMessage)
        {
            var response = new HubResponse();

            if (hubMessage == null)
            {
                this.logger.LogError("Hub message is null");
                response.Status = MessageStatus.BadRequest;
                return response;
            }

            var setting = hubMessage?.Name;

            try
            {
                // The new value is read from Content as a string and passed, with the name, to the
                // business layer, which adds the record if it does not exist.
                var content = hubMessage.Content.ExtractValue<string>(null);

                var isSet = await this.agentSettingBusiness.SetSettingAsync(setting, content)
                                      .ConfigureAwait(false);

                // A false result from the store becomes BadRequest and is logged without an
                // exception.
                response.Status = isSet ? MessageStatus.Ok : MessageStatus.BadRequest;
                if (response.Status != MessageStatus.Ok)
                {
                    this.logger.LogError("Failed to set setting: {settingName}", setting);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Failed to set setting: {settingName}", setting);
                response.Status = MessageStatus.BadRequest;
                response.ErrorMessage = e.Message;
            }

            return response;
        }

        /// <summary>
        /// Deletes the setting
        /// </summary>
        /// <param name="hubMessage"></param>
        /// <returns></returns>
        public async Task<HubResponse> DeleteSettingAsync(HubMessage hubMessage)
        {
            var response = new HubResponse();

            if (hubMessage == null)
            {
                this.logger.LogError("Hub message is null");
                response.Status = MessageStatus.BadRequest;
                return response;
            }

            // The message was checked just above, so Name is read directly.
            var settingName = hubMessage.Name;

            try
            {
                var remove = await this.agentSettingBusiness.DeleteAgentSettingAsync(settingName)
                                       .ConfigureAwait(false);

                // A false delete result is reported as NotFound rather than BadRequest, so a
                // caller can tell a missing setting from a thrown failure.
                response.Status = remove ? MessageStatus.Ok : MessageStatus.NotFound;
                if (response.Status != MessageStatus.Ok)
                {
                    this.logger.LogError("Failed to delete setting: {settingName}", settingName);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Failed to delete setting: {settingName}", settingName);
                // As in the other handlers, an exception becomes BadRequest with its message
                // copied into the response.
                response.Status = MessageStatus.BadRequest;
                response.ErrorMessage = e.Message;
            }

            return response;
        }
    }
}
