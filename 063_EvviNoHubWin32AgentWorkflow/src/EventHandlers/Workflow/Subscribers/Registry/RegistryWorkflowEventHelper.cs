/*
 * Writes the two bool status flags shared by the registry handlers, directly under
 * SOFTWARE\LanvaRen\FreeStyle. SetErrorFlag never throws; a failed write is only logged.
 * SetAcknowledgmentFlag writes the acknowledgement flag and then clears the error flag. Each
 * successful acknowledgement therefore resets an error raised by an earlier event.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public class RegistryWorkflowEventHelper : IRegistryWorkflowEventHelper
    {
        public const string WfStatusAcknowledgementFlagKey = "WFStatusAcknowledgementFlag";
        public const string WfStatusErrorFlag = "WFStatusErrorFlag";
        private readonly IRegistryManager registryManager;
        private readonly ILogger<RegistryWorkflowEventHelper> logger;

        public RegistryWorkflowEventHelper(
            IRegistryManager registryManager,
            ILogger<RegistryWorkflowEventHelper> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        public void SetErrorFlag(bool value)
        {
            try
            {
                registryManager.SetValue<bool>($"SOFTWARE\\LanvaRen\\FreeStyle", WfStatusErrorFlag, value);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while setting the error flag");
            }
        }

        public Task<bool> SetAcknowledgmentFlag(bool value)
        {
            try
            {
                registryManager.SetValue<bool>($"SOFTWARE\\LanvaRen\\FreeStyle", WfStatusAcknowledgementFlagKey, value);
                SetErrorFlag(false);
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Only a failed acknowledgement write reaches this catch, because SetErrorFlag
                // catches its own errors. The error flag is then raised and false returned. If
                // that write also fails, it is only logged.
                logger.LogError(ex, "Error while setting acknowledgment flag");
                SetErrorFlag(true);
                return Task.FromResult(false);
            }
        }
    }
}
