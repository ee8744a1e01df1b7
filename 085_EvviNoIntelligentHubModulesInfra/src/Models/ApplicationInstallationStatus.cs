namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
    using EvviNo.IntelligentHub.Storage.Contract.Enums;

    /// <summary>
    /// Represents Application install status message.
    /// </summary>
    public class ApplicationInstallationStatus
    {
        /// <summary>
        /// Gets the different content of install status
        /// </summary>
        /// <param name="data">install status</param>
        /// <returns>ApplicationInstallationStatus</returns>
        public static ApplicationInstallationStatus? Load(object data)
        {
            // Only a JSON string is parsed. Any other object, including an already deserialized
            // status, yields null.
            if (data is string)
            {
                // Malformed JSON throws JsonReaderException. The literal text "null" returns null.
                return JsonConvert.DeserializeObject<ApplicationInstallationStatus>((data as string) ?? string.Empty);
            }

            return null;
        }

        /// <summary>
        /// Gets or sets the Application type
        /// </summary>
        public ApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Gets or sets the Family name or the Id of an application.
        /// </summary>
        public string? FamilyNameOrId { get; set; }

        /// <summary>
        /// Gets or sets the Full name or Id (2) of an application.
        /// </summary>
        public string? FullNameOrId2 { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether the process is complete.
        /// </summary>
        public bool Completed { get; set; }

        /// <summary>
        /// Gets or sets the install date.
        /// </summary>
        public DateTimeOffset InstallDate { get; set; }

        /// <summary>
        /// Gets or sets the timestamp property.
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets value indicating whether application is MDM-managed and should be auto-deployed when configured.
        /// </summary>
        public bool MdmManagedAutoDeploy { get; set; }

        /// <summary>
        /// Gets or sets the message/status that shows on different install states..
        /// </summary>
        public string? Message { get; set; }

        /// <summary>
        /// Gets or sets value indicating the name of the application.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Gets or sets value indicating the process.
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// Gets or sets value indicating from where status op message is coming eg, load time, install api etc.
        /// </summary>
        public InstallStatusSource Source { get; set; }

        /// <summary>
        /// Gets or sets value indicating Operation completiong status.
        /// </summary>
        public ApplicationInstallStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        public string? Version { get; set; }

        /// <summary>
        /// Gets or sets the processed count.
        /// </summary>
        /// <returns>The processed count.</returns>
        public int ProcessedCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether if the app is installed via HWC.
        /// </summary>
        public bool UserInstalled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to install the app as managed, irrespective of the type of AppxFile.
        /// </summary>
        public bool AssumeManaged { get; set; }

        /// <summary>
        /// Gets or sets the last parent app UUID.
        /// </summary>
        public string? LastParentId { get; set; }

        /// <summary>
        /// Gets or sets the upgrade code for Win32Exe app.
        /// </summary>
        public string? UpgradeCode { get; set; }

        /// <summary>
        /// Gets or sets the value indicating if hide notification for installed app.
        /// </summary>
        public bool HideNotification { get; set; }

        /// <summary>
        /// Gets or sets the value of app sequence Id in userprefs json.
        /// </summary>
        public string? SequenceId { get; set; }

        /// <summary>
        /// To string method
        /// </summary>
        /// <returns>sources, familyname etc.</returns>
        public override string ToString()
        {
            return
                $"{nameof(this.FamilyNameOrId)}: {this.FamilyNameOrId}, " +
                $"{nameof(this.FullNameOrId2)}: {this.FullNameOrId2}, " +
                $"{nameof(this.Name)}: {this.Name}, " +
                $"{nameof(this.Version)}: {this.Version}, " +
                $"{nameof(this.Status)}: {this.Status}, " +
                $"{nameof(this.Source)}: {this.Source}, " +
                $"{nameof(this.Completed)}: {this.Completed}, " +
                $"{nameof(this.Progress)}: {this.Progress}, " +
                $"{nameof(this.LastParentId)}: {this.LastParentId}, " +
                $"{nameof(this.UpgradeCode)}: {this.UpgradeCode}, " +
                $"{nameof(this.HideNotification)}: {this.HideNotification}, " +
                $"{nameof(this.SequenceId)}: {this.SequenceId}";
        }

        /// <summary>
        /// Override Equals.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns>Boolean.</returns>
        public override bool Equals(object? obj)
        {
            // Identity is only the family name, full name, display name and version. Two status
            // updates for the same app with different Status or Progress compare equal, which
            // matters for dictionary and set lookups.
            return obj is ApplicationInstallationStatus status &&
                   this.FamilyNameOrId == status.FamilyNameOrId &&
                   this.FullNameOrId2 == status.FullNameOrId2 &&
                   this.Name == status.Name &&
                   this.Version == status.Version;
        }

        /// <summary>
        /// Override GetHashCode.
        /// </summary>
        /// <returns>int.</returns>
        public override int GetHashCode()
        {
            // Must hash exactly the four fields Equals compares, so equal instances share a hash.
            // The arithmetic wraps on overflow in the default unchecked context.
            int hashCode = -198359758;
            hashCode = (hashCode * -1521134295) + EqualityComparer<string?>.Default.GetHashCode(this.FamilyNameOrId);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string?>.Default.GetHashCode(this.FullNameOrId2);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string?>.Default.GetHashCode(this.Name);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string?>.Default.GetHashCode(this.Version);
            return hashCode;
        }
    }
}
