/*
 * Locks down the access control list of a directory and of each directory the file system wrapper
 * lists under it. Paths that contain the Program Files or user profile folder path are refused.
 * For each directory, allow rules are added for Administrators and SYSTEM (and for Users,
 * read-only, when requested). Rules for every other account are then removed, the list is marked
 * protected, and it is written back. All ACL reads and writes go through IFileSystemWrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.SecurityManager
{
    public class FileSystemAccessController : IFileSystemAccessController
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<FileSystemAccessController> logger;
        public FileSystemAccessController(IFileSystemWrapper fileSystemWrapper, ILogger<FileSystemAccessController> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Child directories are processed before the root. Any exception stops the loop and is
        /// logged as a single warning, so directories already processed keep their new permissions.
        /// The match is a plain substring test, so any path containing the Program Files path is
        /// skipped.
        /// </summary>
        public void RestrictAccessPermission(string directoryPath, bool allowUserRead = true)
        {
            try
            {
                if (directoryPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)))
                {
                    this.logger.LogWarning("Ignoring request to restrict permissions on Program Files folder: {directoryPath}", directoryPath);
                    return;
                }

                if (directoryPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)))
                {
                    this.logger.LogWarning("Ignoring request to restrict permissions on user profile folder: {directoryPath}", directoryPath);
                    return;
                }

                foreach (string sourceDirectory in fileSystemWrapper.GetDirectories(directoryPath))
                {
                    SetPermission(sourceDirectory, allowUserRead);
                }

                SetPermission(directoryPath, allowUserRead);
            }
            catch
            {
                logger.LogWarning("Failed to Restrict Access Permission to Hub Install Folder.");
            }
        }

        /// <summary>
        /// Steps run in a fixed order: add the allow rules, prune unlisted accounts, protect, then
        /// save. Pruning after adding keeps the new rules, because their accounts are on the
        /// allowed list. Nothing takes effect until SetAccessControl writes the modified security
        /// object back.
        /// </summary>
        private void SetPermission(string directory, bool allowUserRead)
        {
            logger.LogDebug("Retricting permissions for folder (allowUserRead: {allowUserRead}): {directory}", allowUserRead, directory);

            DirectorySecurity directorySecurity = fileSystemWrapper.GetAccessControl(directory);
            // Holds account names, for example BUILTIN\Administrators on an English system,
            // because the rules are compared as NTAccount names.
            List<string> allowedIdentity = new List<string>
            {
                GetIdentityReferenceValue(WellKnownSidType.BuiltinAdministratorsSid),
                GetIdentityReferenceValue(WellKnownSidType.LocalSystemSid)
            };

            if (allowUserRead)
            {
                allowedIdentity.Add(GetIdentityReferenceValue(WellKnownSidType.BuiltinUsersSid));
                AddAccessRule(directorySecurity, WellKnownSidType.BuiltinUsersSid, FileSystemRights.ReadAndExecute);
            }

            AddAccessRule(directorySecurity, WellKnownSidType.BuiltinAdministratorsSid, FileSystemRights.FullControl);
            AddAccessRule(directorySecurity, WellKnownSidType.LocalSystemSid, FileSystemRights.FullControl);
            RemoveExplicitSecurity(directorySecurity, allowedIdentity);
            // The true and false arguments ask for the ACL to be protected from inheritance
            // without keeping inherited entries.
            fileSystemWrapper.SetAccessRuleProtection(directorySecurity, true, false);

            fileSystemWrapper.SetAccessControl(directory, directorySecurity);
        }

        private void RemoveExplicitSecurity(DirectorySecurity directorySecurity, List<string> allowedIdentity)
        {
            // Fetches both explicit and inherited rules, translated to NTAccount, so their names
            // match the strings in allowedIdentity.
            FileSystemAccessRule[] fileSystemAccessRuleList = fileSystemWrapper.GetAccessRules(directorySecurity, true, true, typeof(NTAccount)).Cast<FileSystemAccessRule>().ToArray();

            foreach (FileSystemAccessRule rule in fileSystemAccessRuleList)
            {
                try
                {
                    // Removes by account name only. Other allow or deny rules for an allowed
                    // account stay in place.
                    if (!allowedIdentity.Contains(rule.IdentityReference.Value))
                    {
                        fileSystemWrapper.RemoveAccessRuleSpecific(directorySecurity, rule);
                    }
                }
                catch (IdentityNotMappedException)
                {
                    // swallow any unmappable identity
                }
            }
        }

        /// <summary>
        /// With ObjectInherit and ContainerInherit plus PropagationFlags.None, the rule applies to
        /// the directory, its subdirectories and its files.
        /// </summary>
        private void AddAccessRule(DirectorySecurity directorySecurity, WellKnownSidType sidType, FileSystemRights fileSystemRights)
        {
            FileSystemAccessRule rule = new FileSystemAccessRule(new SecurityIdentifier(sidType, null), fileSystemRights,
                InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None,
                AccessControlType.Allow);

            fileSystemWrapper.AddAccessRule(directorySecurity, rule);
        }

        /// <summary>
        /// Translate throws IdentityNotMappedException when the SID has no account name, and that
        /// exception reaches the caller.
        /// </summary>
        private string GetIdentityReferenceValue(WellKnownSidType wellKnownSidType)
        {
            return new SecurityIdentifier(wellKnownSidType, null).Translate(typeof(NTAccount)).Value;
        }
    }
}
