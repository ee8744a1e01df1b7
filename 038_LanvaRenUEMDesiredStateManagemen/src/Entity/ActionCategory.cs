using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Model to represent Action Category
    /// </summary>
    public enum ActionCategory
    {
        /// <summary>
        /// Unknown value
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 0,

        /// <summary>
        /// Desired state action
        /// </summary>
        [EnumMember(Value = "RESOURCE_ACTION")]
        RESOURCE_ACTION = 1,

        /// <summary>
        /// Configuration action
        /// </summary>
        [EnumMember(Value = "ADMIN_ACTION")]
        ADMIN_ACTION = 2,
        
        /// <summary>
        /// Deployment policy action 
        /// </summary>
         [EnumMember(Value = "RESOURCE_DEPLOYMENT_POLICY_ACTION")]
        RESOURCE_DEPLOYMENT_POLICY_ACTION = 4,
    }
}
