/*
 * Describes one service as settable state and configuration properties, with lifecycle and
 * configuration actions that each return a uint. IDeviceManagementProvider supplies these singly
 * by name through GetService, and as collections through GetServices and GetServicesAsync.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public interface IService : IReportToConsole
    {
        bool AcceptPause { get; set; }
        bool AcceptStop { get; set; }
        string Caption { get; set; }
        uint CheckPoint { get; set; }
        string CreationClassName { get; set; }
        bool DelayedAutoStart { get; set; }
        string Description { get; set; }
        bool DesktopInteract { get; set; }
        string DisplayName { get; set; }
        /// <summary>
        /// ErrorControl and ServiceType are strings here, but Change and Create take them as bytes,
        /// so a value read from these properties cannot be passed back unchanged.
        /// </summary>
        string ErrorControl { get; set; }
        uint ExitCode { get; set; }
        DateTime InstallDate { get; set; }
        string Name { get; set; }
        string PathName { get; set; }
        uint ProcessId { get; set; }
        uint ServiceSpecificExitCode { get; set; }
        string ServiceType { get; set; }
        bool Started { get; set; }
        string StartMode { get; set; }
        string StartName { get; set; }
        string State { get; set; }
        string Status { get; set; }
        string SystemCreationClassName { get; set; }
        string SystemName { get; set; }
        uint TagId { get; set; }
        uint WaitHint { get; set; }
        uint Change(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword);
        uint ChangeStartMode(string startMode);
        /// <summary>
        /// Create takes the same parameters as Change, with name added between
        /// loadOrderGroupDependencies and pathName, so the two argument lists do not line up
        /// position for position.
        /// </summary>
        uint Create(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string name, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword);
        uint Delete();
        uint InterrogateService();
        uint PauseService();
        uint ResumeService();
        uint StartService();
        uint StopService();
        uint UserControlService(byte controlCode);
    }
}
