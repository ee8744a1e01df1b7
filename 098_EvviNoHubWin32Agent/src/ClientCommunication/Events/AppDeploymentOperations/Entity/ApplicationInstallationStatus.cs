using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums;
using System;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Entity
{
    /// <summary>
    /// Hold the Application installation status information.
    /// </summary>
    public class ApplicationInstallationStatus
    {
        /// <summary>
        /// Gets or sets the application type.
        /// </summary>
        public ApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Gets or sets the family name or id.
        /// </summary>
        public string FamilyNameOrId { get; set; }

        /// <summary>
        /// Gets or sets the full name or id (2).
        /// </summary>
        public string FullNameOrId2 { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether completed.
        /// </summary>
        public bool Completed { get; set; }

        /// <summary>
        /// Gets or sets the install date.
        /// </summary>
        public DateTimeOffset InstallDate { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of when this object was updated.
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets a value indicating whether mdm managed auto deploy.
        /// </summary>
        public bool MdmManagedAutoDeploy { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        public InstallStatusSource Source { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public ApplicationDeploymentStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the PSADT CompleteCount.
        /// </summary>
        public int ProcessedCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this app was installed in the user context
        /// </summary>
        public bool UserInstalled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device is not considered co-managed.
        /// This flag is used to determine if WS1UEM is assuming management of the device.
        /// </summary>
        public bool AssumeManaged { get; set; }

        /// <summary>
        /// Gets or sets the last parent product code which detauls how an application was deployed.
        /// </summary>
        public string LastParentId { get; set; }

        /// <summary>
        /// Gets or sets the upgrade code        .
        /// </summary>
        public string UpgradeCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether hide notifications has been set.
        /// </summary>
        public bool HideNotification { get; set; }

        /// <summary>
        /// Loading the data.
        /// </summary>
        /// <param name="data">specified data.</param>
        /// <returns>application installation status.</returns>
        public static ApplicationInstallationStatus Load(object data)
        {
            ApplicationInstallationStatus status = null;
            if (data is string)
            {
                try
                {
                    status = JsonConvert.DeserializeObject<ApplicationInstallationStatus>(data as string ?? string.Empty);
                }
                catch (JsonReaderException failed)
                {
                    Log.Logger.LogError(failed, "Parsing failed while loading the specified data");
                }
            }

            return status;
        }

        /// <summary>
        /// Convert a ApplicationInstallationStatus instance to a string for debugging purposes.
        /// </summary>
        /// <returns>A ApplicationInstallationStatus instance string.</returns>
        public override string ToString()
        {
            return "Id " + this.FamilyNameOrId + ", Id2 " + this.FullNameOrId2 + ", Name " + this.Name + ", Status " + this.Status.ToString() + ", " +
                string.Format("Source {0}, IsComplete {1}, Progress {2}, ", this.Source.ToString(), this.Completed, this.Progress) +
                string.Format("Last Parent Id {0}, Upgrade Code {1}, Hide Notif {2}", this.LastParentId, this.UpgradeCode, this.HideNotification);
        }
    }
}
