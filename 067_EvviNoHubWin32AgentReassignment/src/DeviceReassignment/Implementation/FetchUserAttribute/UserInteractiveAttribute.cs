namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    /// <summary>
    ///     Base class to that will be extended by the attributes that would require user to interact in order
    ///     to get extracted. For example: user will be asked to enter their username-password in office365 dialog.
    /// </summary>
    public abstract class UserInteractiveAttribute
    {
        internal string ErrorMessage { get; set; }
    }
}
