namespace VELVEREN.Win32.Utilities.FocusedEnrollment
{
    using System.Threading.Tasks;

    /// <summary>
    /// Applies or removes a partial lockdown for PEO Focused Enrollment app sessions.
    /// Disables the touch gate and Task Manager only.
    /// </summary>
    public interface IFocusedEnrollmentLockdownService
    {
        /// <summary>
        /// Applies or removes lockdown for the currently logged-on user.
        /// </summary>
        /// <param name="enableLockdown">True to disable touch gate and Task Manager, false to restore them.</param>
        /// <returns>True when the lockdown values were successfully updated.</returns>
        Task<bool> SetLockdownAsync(bool enableLockdown);
    }
}
