namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    /// <summary>
    /// Represents the user attribute key used to identified and authorize user for check out
    /// </summary>
    public enum UserAttribute
    {
        None, 
        Sid,
        Upn,
        SamAccountName,
        ObjectGuid,
        Credentials,
        AccessAuth
    }
}
