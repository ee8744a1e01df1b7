namespace EvviNo.Hub.Win32Agent.Workflow
{
    using System;
    using System.Collections.Generic;
    using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

    /// <summary>
    /// The WorkflowLogContext
    /// </summary>
    public class WorkflowLogContext
    {
        /// <summary>
        /// Initialize the log context
        /// </summary>
        /// <param name="workflowUuid">Workflow uuid</param>
        /// <param name="deviceUuid">The device uuid</param>
        /// <param name="correlationId">The correlationId for the workflow</param>
        /// <returns>list of key pair log context</returns>
        public static IList<KeyValuePair<string, string>> Initialize(Guid workflowUuid, Guid deviceUuid, string correlationId = null)
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("WorkflowUuid", workflowUuid.ToString()),
                new KeyValuePair<string, string>("DeviceUuid", deviceUuid.ToString()),
                new KeyValuePair<string, string>("correlationid", !correlationId.IsNullOrEmpty() ? correlationId.ToString() : ObjectId.GenerateNewId().ToString()),
            };
        }
    }
}
