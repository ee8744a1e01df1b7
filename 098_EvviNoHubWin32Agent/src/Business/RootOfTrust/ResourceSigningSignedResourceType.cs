namespace EvviNo.Hub.Win32Agent.Business.RootOfTrust
{
    /// <summary>
    /// Resource types the console signs, as listed in the JWKS configuration.
    /// </summary>
    public enum ResourceSigningSignedResourceType
    {
        Application,
        Profile,
        Script,
        Sensor,
        Baseline,
    }
}
