using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace EvviNo.Hub.SfdAgent.Security
{
    /// <summary>
    /// Access control the agent applies to its folders, events and registry state.
    /// </summary>
    public interface IAccessControl
    {
        bool SetDirectorySecurity(DirectoryInfo info, SecurityIdentifier user = null, bool protection = true, bool basic = false);

        bool ResetDirectorySecurity(DirectoryInfo info, SecurityIdentifier user = null, bool protection = true);

        bool SetEventSecurity(EventWaitHandle waitHandle);

        bool ResetRegistrySecurity(string path, bool persistent);

        bool GetRegistrySecurity(bool protection, out RegistrySecurity security);

        bool GetRegistrySecurity(SecurityIdentifier readOnlyUser, bool protection, out RegistrySecurity security);
    }
}
