/*
 * Decides whether the machine's BitLocker state matches what a condition requires. ParseCondition
 * sets Encrypted from the parm entry with name 1 under the condition root. ProcessConditionAsync
 * then asks the injected disk-encryption sampler for the actual state and reports Success or
 * Failed. Parse errors propagate out of ParseCondition and are caught in ProcessConditionAsync,
 * which then returns Failed.
 */
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers
{
    public class EncryptionConditionHandler : IConditionHandler
    {
        private const int ENCRYPTIONSTATUSID = 1;

        private readonly IDiskEncryptionSample diskEncryptionSample;
        private readonly ILogger<EncryptionConditionHandler> logger;

        public EncryptionConditionHandler(IDiskEncryptionSample diskEncryptionSample, ILogger<EncryptionConditionHandler> logger)
        {
            this.logger = logger;
            this.diskEncryptionSample = diskEncryptionSample;
        }

        /// <summary>
        /// There is no error handling here. Malformed XML, a parm missing its name or value
        /// attribute, or a non-numeric value for id 1 throws to the caller. A root not named
        /// condition leaves Encrypted at the condition's own default.
        /// </summary>
        public BaseCondition ParseCondition(string payload)
        {
            EncryptionCondition encryptionCondition = new EncryptionCondition();
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(payload);
            XmlNode node = xmlDoc.SelectSingleNode("condition");

            if (node != null)
            {
                XmlNodeList parms = node.SelectNodes("parms/parm");
                if (parms != null)
                {
                    foreach (XmlNode parm in parms)
                    {
                        if (parm.Attributes != null)
                        {
                            // Retrieve Attributename from the workstations selection
                            int.TryParse(parm.Attributes["name"].Value, out var attrName);
                            // Retrieve Attributevalue from the workstations selection
                            var attrValue = parm.Attributes["value"].Value;
                            // A value of 1 requires encryption, and any other number requires its
                            // absence. When several entries carry id 1, the last one wins.
                            if (attrName == ENCRYPTIONSTATUSID)
                            {
                                encryptionCondition.Encrypted = int.Parse(attrValue) == 1 ? true : false;
                            }
                        }
                    }
                }
            }

            return encryptionCondition;
        }

        public Task<ExecutionResult> ProcessConditionAsync(BaseCondition baseCondition)
        {
            // Because the result starts as Failed, the exception path below still reports Failed.
            ExecutionResult executionResult = new ExecutionResult { ConditionStatus = ConditionResultStatus.Failed };

            try
            {
                EncryptionCondition encryptionCondition = (EncryptionCondition)ParseCondition(baseCondition.PayLoad);
                logger.LogDebug("Encryption Condition: Is Encryption required - {status}", encryptionCondition.Encrypted);

                if (IsConditionSatisfied(encryptionCondition))
                {
                    executionResult.ConditionStatus = ConditionResultStatus.Success;
                    return Task.FromResult(executionResult);
                }

                executionResult.ConditionStatus = ConditionResultStatus.Failed;
                executionResult.Logs = "The encryption condition not satisfied.";
                return Task.FromResult(executionResult);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while processing the encryption condition.");
            }

            // This is reached only after an exception, since both branches above return.
            logger.LogDebug("Encryption condition checked. Condition Status :{status}", executionResult.ConditionStatus);

            return Task.FromResult(executionResult);
        }

        /// <summary>
        /// Satisfied when the required and actual states agree. The sampler is called once per
        /// call: when Encrypted is true only the first test calls it, and when false the first test
        /// short-circuits and only the second calls it.
        /// </summary>
        private bool IsConditionSatisfied(EncryptionCondition encryptionCondition)
        {
            if (encryptionCondition.Encrypted && diskEncryptionSample.CheckFoBitLockerEncryption())
            {
                return true;
            }

            if (!encryptionCondition.Encrypted && !diskEncryptionSample.CheckFoBitLockerEncryption())
            {
                return true;
            }

            return false;
        }
    }
}
