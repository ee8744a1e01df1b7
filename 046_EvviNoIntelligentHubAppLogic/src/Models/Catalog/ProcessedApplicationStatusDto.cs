/*
 * Carries one application's install status as plain properties with no change notification. Beyond
 * the fields ProcessedApplicationStatus also has, it records the Source of the install command, a
 * TimeStamp, MdmManagedAutoDeployed and HideNotification.
 */
using System;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class ProcessedApplicationStatusDto
    {
        public string IconPath { get; set; }

        public string Id { get; set; }

        public string Id2 { get; set; }

        public bool InstallCompleted { get; set; }

        /// <summary>
        /// InstallDate and TimeStamp read as DateTimeOffset.MinValue when never set.
        /// </summary>
        public DateTimeOffset InstallDate { get; set; }

        public bool MdmManagedAutoDeployed { get; set; }

        public string Message { get; set; }

        public string Name { get; set; }

        public int Progress { get; set; }

        public ApplicationInstallStatus Status { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the source of the install command.
        /// </summary>
        public InstallStatusSource Source { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        // Is this application actively being installed.
        public bool ActiveInstall { get; set; }

        // Should this application appear in the history section.
        public bool ShowInHistory { get; set; }

        public string ApplicationId { get; set; }
        public bool HideNotification { get; set; }

        public long Size { get; set; }
        /// <summary>
        /// Prints HideNotification and Size in addition to the fields that
        /// ProcessedApplicationStatus.ToString prints.
        /// </summary>
        public override string ToString()
        {
            return $"ID {Id}, Name {Name}, Status {Status}, Progress {Progress}, ApplicationId {ApplicationId}, HideNotif {HideNotification}, Size {Size}";
        }
    }
}
