/*
 * Marks one field with a WorkflowStepStatusSource value that code in this assembly reads through
 * Source; AllowMultiple is false, so a field carries at most one.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.WorkflowEngine.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    [ExcludeFromCodeCoverage]
    internal class WorkflowStepStatusSourceAttribute : Attribute
    {
        public WorkflowStepStatusSourceAttribute(WorkflowStepStatusSource source)
        {
            Source = source;
        }

        internal WorkflowStepStatusSource Source { get; }
    }
}
