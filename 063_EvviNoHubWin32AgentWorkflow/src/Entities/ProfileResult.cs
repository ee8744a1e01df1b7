namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System;

    using LanvaRen.UEM.WorkflowEngine.Entity;

    using EvviNo.Hub.DeviceManagementResources.Entities;

    /// <summary>
    /// Model for sending profile processing result from Provider to caller
    /// </summary>
    public class ProfileResult
    {
        public Guid ProfileUuid { get; set; }

        public ProfileValidationStatusCode Status { get; set; }

        public StepExecutionInfo StepExecutionInfo { get; set; }

        public string Description { get; set; }
    }
}
