namespace EvviNo.Hub.Win32Agent.Enrollment.Business
{
    /// <summary>
    /// How the agent enrolls: with the Hub's enrollment screens, silently from stored settings, or
    /// by an enrollment started outside the agent.
    /// </summary>
    public enum EnrollmentType
    {
        UserInterface = 0,
        Silent = 1,
        External = 2,
    }
}
