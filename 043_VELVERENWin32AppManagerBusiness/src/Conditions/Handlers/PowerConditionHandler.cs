using VELVEREN.Win32.Agent.Entity.DeviceDetails;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers
{
    /// <summary>
    /// Passes when the device has the power the job requires: AC power, or (with ACOrFullBattery) a
    /// full battery.
    /// </summary>
    public class PowerConditionHandler : IConditionHandler
    {
        // The payload's parm carrying the required power level (a RequiredPowerLevel number).
        private const int RequiredPowerLevelId = 1;

        private readonly IDeviceInformationHelper deviceInformationHelper;
        private readonly ILogger<PowerConditionHandler> logger;

        public PowerConditionHandler(IDeviceInformationHelper deviceInformationHelper, ILogger<PowerConditionHandler> logger)
        {
            this.deviceInformationHelper = deviceInformationHelper;
            this.logger = logger;
        }

        public Task<ExecutionResult> ProcessConditionAsync(BaseCondition baseCondition)
        {
            var executionResult = new ExecutionResult { ConditionStatus = ConditionResultStatus.Failed };
            try
            {
                var powerCondition = ParseCondition(baseCondition.PayLoad);
                var powerStatus = deviceInformationHelper.GetSystemPowerStatus();
                logger.LogDebug("Power Condition: {required}, AC line {acLine}, battery {battery}%", powerCondition.RequiredPowerLevel, powerStatus.AcLineStatus, powerStatus.BatteryLifePercent);

                if (powerStatus.AcLineStatus == AcLineStatus.Online
                    || (powerCondition.RequiredPowerLevel == RequiredPowerLevel.ACOrFullBattery && powerStatus.BatteryLifePercent == 100))
                {
                    executionResult.ConditionStatus = ConditionResultStatus.Success;
                }
                else
                {
                    executionResult.Logs = "The power condition not satisfied.";
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while processing the power condition.");
            }

            return Task.FromResult(executionResult);
        }

        private static PowerCondition ParseCondition(string payload)
        {
            var powerCondition = new PowerCondition { RequiredPowerLevel = RequiredPowerLevel.ACOnly };
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(payload);
            foreach (XmlNode parm in xmlDoc.SelectNodes("condition/parms/parm"))
            {
                if (int.TryParse(parm.Attributes?["name"]?.Value, out var attrName) && attrName == RequiredPowerLevelId)
                {
                    powerCondition.RequiredPowerLevel = (RequiredPowerLevel)int.Parse(parm.Attributes["value"].Value);
                }
            }

            return powerCondition;
        }
    }
}
