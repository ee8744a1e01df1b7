namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public enum ProfileSubType
    {
        /// Custom settings sub type to deploy a DEEM profile.
        DEEM
    }
}
