using System.Diagnostics.CodeAnalysis;

namespace VELVEREN.Win32.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class TokenPrivileges
    {
        /// <summary>Privilege name of SeCreateTokenPrivilege.</summary>
        public const string SeCreateTokenName = "SeCreateTokenPrivilege";

        /// <summary>Privilege name of SeAssignPrimaryTokenPrivilege.</summary>
        public const string SeAssignPrimaryTokenName = "SeAssignPrimaryTokenPrivilege";

        /// <summary>Privilege name of SeIncreaseQuotaPrivilege.</summary>
        public const string SeIncreaseQuotaName = "SeIncreaseQuotaPrivilege";

        /// <summary>Privilege name of SeTcbPrivilege.</summary>
        public const string SeTcbName = "SeTcbPrivilege";

        /// <summary>Privilege name of SeBackupPrivilege.</summary>
        public const string SeBackupName = "SeBackupPrivilege";

        /// <summary>Privilege name of SeRestorePrivilege.</summary>
        public const string SeRestoreName = "SeRestorePrivilege";
    }
}
