namespace EvviNo.Hub.Common.Enums
{
    /// <summary>
    /// The enrollment step reported when a step outside the server's step list fails.
    /// </summary>
    public enum EnrollmentSubState
    {
        Failed = -1,
    }
}
