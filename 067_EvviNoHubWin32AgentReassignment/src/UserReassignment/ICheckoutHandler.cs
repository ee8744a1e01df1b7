namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    /// <summary>
    /// A way of checking the device out to the logged in user (manual or silent).
    /// </summary>
    public interface ICheckoutHandler
    {
    }
}
