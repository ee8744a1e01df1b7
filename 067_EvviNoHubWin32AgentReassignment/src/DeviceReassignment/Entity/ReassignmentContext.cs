/*
 * Carries the settings and identifiers that one reassignment run works with. The class is sealed
 * and holds only mutable properties, with no logic of its own. Nothing here is validated: strings
 * start as null and flags start as false until a caller sets them, so every consumer must check
 * for missing values itself. Two analyzer warnings are suppressed for the whole class.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    [SuppressMessage("Microsoft.Maintainability", "CA1508:Avoid dead conditional code", Justification = "https://github.com/dotnet/roslyn-analyzers/issues/4281")]
    [SuppressMessage("Microsoft.Usage", "CA1062:Validate arguments of public methods", Justification = "https://github.com/dotnet/roslyn-analyzers/issues/4281")]
    public sealed class ReassignmentContext
    {
        public Trigger Trigger { get; set; }

        public string DeviceUdid { get; set; }

        public string DeviceUuid { get; set; }

        public string UserSid { get; set; }

        public string StagingUserSid { get; set; }

        public bool GroupIdPrompt { get; set; }

        public UserAttribute Attribute { get; set; }

        public bool UseFallbackAttribute { get; set; }

        /// <summary>
        /// This second UserAttribute is paired with the UseFallbackAttribute switch. The class does
        /// not require it to be set when the switch is on.
        /// </summary>
        public UserAttribute FallbackAttribute { get; set; }    

        public string GroupId { get; set; }

        public bool MultiUserFeatureEnabled { get; set; }

        public string UemHostName { get; set; }

        public bool DmClientEnrolled { get; set; }

        public string CorrelationId { get; set; }

        public bool IsServerSideDeviceReassignmentFFEnabled { get; set; }

        public bool IsClientSideDeviceReassignmentFFEnabled { get; set; }

        public bool IsReassignmentUserInteractive { get; set; }

        public bool IsDeviceDomainJoin { get; set; }
    }
}
