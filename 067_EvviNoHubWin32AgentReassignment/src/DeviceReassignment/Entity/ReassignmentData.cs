using EvviNo.Hub.Win32Agent.Common.Error;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    /// <summary>
    /// Class represents params to be passed in reassignment
    /// </summary>    
    public class ReassignmentData
    {
        /// <summary>
        /// Attribute name for identifying user
        /// </summary>
        public string UniqueAttributeName { get; set; }

        /// <summary>
        /// DM current logged in user 
        /// This attribute is used for creating user profile and assigning device to user after successful reassignment
        /// </summary>
        public string CurrentLoggedInUserName { get; set; }

        /// <summary>
        /// UEM API error code, null indicates cloud API reassignment succeeded.
        /// </summary>
        public UemApiErrorCodes? ErrorCode { get; set; } = null;

        /// <summary>
        /// Invalid server message when ErrorCode is not 0
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
