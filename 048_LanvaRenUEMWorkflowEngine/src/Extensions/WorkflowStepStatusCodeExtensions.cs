/*
 * Converts between WorkflowStepStatusCode and its integer value, and reads the
 * ResourceKeyAttribute key declared on a code's enum field. Integers that match no defined member
 * map to UNKNOWN_ERROR, so their resource key lookup returns UNKNOWN_ERROR's key.
 */
using System;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Attributes;

namespace LanvaRen.UEM.WorkflowEngine.Extensions
{
    public static class WorkflowStepStatusCodeExtensions
    {
        /// <summary>
        /// Gets the integer value of a WorkflowStepStatusCode
        /// </summary>
        public static int GetValue(this WorkflowStepStatusCode statusCode)
        {
            return (int)statusCode;
        }
    
        /// <summary>
        /// Gets the WorkflowStepStatusCode from an integer value
        /// </summary>
        public static WorkflowStepStatusCode GetStatusCode(this int statusCode)
        {
            // An int that equals no member's value returns UNKNOWN_ERROR instead of an undefined
            // enum value.
            if (Enum.IsDefined(typeof(WorkflowStepStatusCode), statusCode))
            {
                return (WorkflowStepStatusCode)statusCode;
            }
            return WorkflowStepStatusCode.UNKNOWN_ERROR;
        }
    
        /// <summary>
        /// Gets the resource key associated with a status code
        /// </summary>
        public static string GetStatusCodeResourceKey(this int statusCode)
        {
            string resourceKey = null;
            
            try
            {
                var enumStatusCode = statusCode.GetStatusCode();
                var enumName = Enum.GetName(typeof(WorkflowStepStatusCode), enumStatusCode);

                if (!string.IsNullOrEmpty(enumName))
                {
                    var fieldInfo = typeof(WorkflowStepStatusCode).GetField(enumName);

                    if (fieldInfo != null)
                    {
                        var attribute = Attribute.GetCustomAttribute(
                            fieldInfo, typeof(ResourceKeyAttribute)) as ResourceKeyAttribute;

                        resourceKey = attribute?.Key;
                    }
                }
            }
            catch (Exception)
            {
               
            }
    
            // Any exception during reflection is swallowed. A missing name, a missing attribute or
            // an exception all yield an empty string, never null.
            return resourceKey ?? string.Empty;
        }
    }
}
