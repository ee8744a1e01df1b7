using LanvaRen.UEM.TimeWindow.Converters;
using Newtonsoft.Json;

namespace LanvaRen.UEM.TimeWindow.Entities
{
    /// <summary>
    /// Model representing a time window belonging to an organization group.
    /// </summary>
    public class TimeWindow
    {
        #region Public Interface

        /// <summary>
        ///     The time window Id
        /// </summary>
        public int TimeWindowId { get; set; }

        /// <summary>
        ///     The time window uuid
        /// </summary>
        public Guid TimeWindowUuid { get; set; }

        /// <summary>
        ///     The time window Organization Group Uuid
        /// </summary>
        public Guid OrganizationGroupUuid { get; set; }

        /// <summary>
        /// No documented meaning beyond the name.
        /// </summary>
        public string? OrganizationGroupName { get; set; }

        /// <summary>
        ///     The time window Name
        /// </summary>
        public string? Name { get; set; }
        

        /// <summary>
        ///     Gets or sets the type of the time window.
        /// </summary>
        public TimeWindowType Type { get; set; } = TimeWindowType.BusinessHours;


        /// <summary>
        ///     The time window description
        /// </summary>
        public string? Description { get; set; }

        /// <summary>
        ///     Time Window is evaluated against Server of Local time
        /// </summary>
        public TimeWindowTimeZone TimeZone { get; set; } = TimeWindowTimeZone.Local;

        /// <summary>
        ///     Flag for time window status
        /// </summary>
        public bool IsActive { get; set; } = true;

        /// <summary>
        ///     The time window Schedules
        /// </summary>
        public ICollection<BaseSchedule> Schedules { get; set; } = new List<BaseSchedule>();

        /// <summary>
        ///     The time window creation time
        /// </summary>
        public DateTime CreatedOn { get; set; } = DateTime.Now;

        /// <summary>
        ///     The user that created this time window
        /// </summary>
        public Guid CreatedBy { get; set; }

        /// <summary>
        ///     The time window modification time
        /// </summary>
        public DateTime? ModifiedOn { get; set; }

        /// <summary>
        ///     The user that last modified this time window
        /// </summary>
        public Guid? ModifiedBy { get; set; }

        /// <summary>
        ///     The time window version guid
        /// </summary>
        public Guid VersionGuid { get; set; }

        /// <summary>
        ///     The time window version
        /// </summary>
        public int Version { get; set; } = 1;

        /// <summary>
        ///  The Entitlement Rule Uuid
        /// </summary>
        public Guid? EntitlementRuleUuid { get; set; }

        /// <summary>
        ///  The count of Smart Group assignments
        /// </summary>
        public int? SmartGroupAssignmentsCount { get; set; }

        /// <summary>
        ///  The collection of Smart Group assignment objects
        /// </summary>
        public ICollection<TimeWindowAssignment>? SmartGroupAssignments { get; set; }
        
        #endregion
    }

    /// <summary>
    ///  Model representing a time window assignment belonging to a Time Window.
    /// </summary>
    public class TimeWindowAssignment
    {
        #region Public Interface

        /// <summary>
        ///     The time window Assignment Id
        /// </summary>
        public int TimeWindowAssignmentId { get; set; }

        /// <summary>
        ///     The time window Assignment uuid
        /// </summary>
        public Guid TimeWindowAssignmentUuid { get; set; }

        /// <summary>
        ///     The time window Id
        /// </summary>
        public int TimeWindowId { get; set; }

        /// <summary>
        ///     The time window Smart Group Uuid
        /// </summary>
        public Guid SmartGroupUuid { get; set; }

        #endregion
    }

}
