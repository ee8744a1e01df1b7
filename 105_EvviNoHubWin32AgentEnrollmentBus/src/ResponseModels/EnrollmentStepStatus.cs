namespace EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels
{
    /// <summary>
    /// Status code of an enrollment step response; anything but Success carries the server's notification.
    /// </summary>
    public enum EnrollmentStepStatus
    {
        Success = 0,
        Failure = 1,
    }
}
