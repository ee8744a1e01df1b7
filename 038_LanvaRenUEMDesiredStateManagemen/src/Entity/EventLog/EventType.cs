/*
 * Event categories with explicit ids 1 to 10; a default value of 0 names no category.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.EventLog
{
    /// <summary>
    /// Relates to the table event_type
    /// </summary>
    #pragma warning disable CS1591
    public enum EventType
    {
        Interaction = 1,
        Information = 2,
        Custom = 3,
        SessionManagement = 4,
        Administration = 5,
        Configuration = 6,
        Preferences = 7,
        ExternalSystemsIntegration = 8,
        Enrollment = 9,
        Security = 10
    }
}
