/*
 * Locks down the agent's install folders. RestrictAccessPermission resolves the folder through
 * IPerformFileActions, then runs SetPermission on each immediate subfolder and finally on the
 * folder itself. SetPermission reads the folder's ACL, grants Users read and execute and
 * Administrators and SYSTEM full control, strips every other identity, cuts inheritance from the
 * parent and writes the result back. Any failure ends the whole run with one logged error.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.SecurityManager
{
    public class FileSystemAccessController : IFileSystemAccessController
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IPerformFileActions fileActions;
        private readonly ILogger<FileSystemAccessController> logger;

        public FileSystemAccessController(IFileSystemWrapper fileSystemWrapper, IPerformFileActions fileActions, ILogger<FileSystemAccessController> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.fileActions = fileActions;
            this.logger = logger;
        }

        public void RestrictAccessPermission(string directoryPath)
        {
            try
            {
                // Paths that contain the Program Files folder path are left untouched; the check
                // is a case-sensitive substring match.
                if (!directoryPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)))
                {
                    // A null install location makes Path.Combine throw, and the catch below logs
                    // it.
                    var directory = System.IO.Path.Combine(directoryPath, fileActions.GetRecoveryServiceInstallLocation());
                    // Only the first level of subfolders is handled directly; deeper folders get
                    // the new rules only through normal inheritance.
                    var subDirectories = fileSystemWrapper.GetDirectories(directory);

                    foreach (var subDirectory in subDirectories)
                    {
                        SetPermission(subDirectory);
                    }

                    SetPermission(directory);
                    logger.LogDebug("Sucessfully Set Access Permission to {directoryPath} Folder.", directoryPath);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to Restrict Access Permission to {directoryPath} Folder.", directoryPath);
            }
        }

        private void SetPermission(string directory)
        {
            var directorySecurity = fileSystemWrapper.GetAccessControl(directory);
            // Names are translated from well-known SIDs, so they match the local account names in
            // whatever language the system uses.
            var allowedIdentities = new List<string>
                {
                    GetIdentityReferenceValue(WellKnownSidType.BuiltinUsersSid),
                    GetIdentityReferenceValue(WellKnownSidType.BuiltinAdministratorsSid),
                    GetIdentityReferenceValue(WellKnownSidType.LocalSystemSid)
                };

            AddAccessRule(directorySecurity, WellKnownSidType.BuiltinUsersSid, FileSystemRights.ReadAndExecute);
            AddAccessRule(directorySecurity, WellKnownSidType.BuiltinAdministratorsSid, FileSystemRights.FullControl);
            AddAccessRule(directorySecurity, WellKnownSidType.LocalSystemSid, FileSystemRights.FullControl);
            // Matching is by account name only, so existing rules for Users, Administrators or
            // SYSTEM stay next to the new grants, whatever their rights or type.
            RemoveExplicitSecurity(directorySecurity, allowedIdentities);
            // Protecting the ACL with preserveInheritance false discards the rules inherited from
            // the parent, so only the explicit rules left above remain.
            fileSystemWrapper.SetAccessRuleProtection(directorySecurity, isProtected: true, preserveInheritance: false);
            fileSystemWrapper.SetAccessControl(directory, directorySecurity);
        }

        private void RemoveExplicitSecurity(DirectorySecurity directorySecurity, List<string> allowedIdentity)
        {
            // Reads inherited as well as explicit rules, with identities translated to account
            // names so they can be compared with the allowed list.
            var accessRules = fileSystemWrapper.GetAccessRules(directorySecurity, includeExplicit: true, includeInherited: true, typeof(NTAccount));

            foreach (FileSystemAccessRule rule in accessRules)
            {
                // A rule that raises IdentityNotMappedException is skipped and stays in the ACL;
                // any other exception ends the call.
                try
                {
                    if (!allowedIdentity.Contains(rule.IdentityReference.Value))
                    {
                        fileSystemWrapper.RemoveAccessRuleSpecific(directorySecurity, rule);
                    }
                }
                catch (IdentityNotMappedException)
                {
                }
            }
        }


        /// <summary>
        /// Each grant covers the folder, its subfolders and its files through ContainerInherit and
        /// ObjectInherit, with no propagation limit.
        /// </summary>
        private void AddAccessRule(DirectorySecurity directorySecurity, WellKnownSidType sidType, FileSystemRights fileSystemRights)
        {
            var rule = new FileSystemAccessRule(
                new SecurityIdentifier(sidType, null),
                fileSystemRights,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow);

            fileSystemWrapper.AddAccessRule(directorySecurity, rule);
        }

        /// <summary>
        /// Throws IdentityNotMappedException when the SID has no account name on this machine,
        /// which aborts SetPermission.
        /// </summary>
        private string GetIdentityReferenceValue(WellKnownSidType wellKnownSidType)
        {
            return new SecurityIdentifier(wellKnownSidType, null).Translate(typeof(NTAccount)).Value;
        }
    }
}
