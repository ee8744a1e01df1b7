/*
 * Holds the bindable progress and outcome of one application install, with every property stored
 * through SetProperty so views update as values change. It has the same identity, status and
 * progress fields as ProcessedApplicationStatusDto but leaves out Source, TimeStamp,
 * MdmManagedAutoDeployed and HideNotification. IsInstallationCompleted classifies the current
 * Status, and ToString gives a one-line summary.
 */
using System;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class ProcessedApplicationStatus : ObservableObject
    {
        bool _activeInstall;

        string _iconPath;

        string _id;

        string _id2;

        bool _installCompleted;

        DateTimeOffset _installedDate;

        string _message;

        string _name;

        int _progress;

        bool _showInHistory;

        ApplicationInstallStatus _status;

        string _version;

        #region private members

        string _applicationId;

        long _size;

        #endregion

        public bool ActiveInstall
        {
            get => _activeInstall;

            set => SetProperty(ref _activeInstall, value);
        }

        public string IconPath
        {
            get => _iconPath;

            set => SetProperty(ref _iconPath, value);
        }

        public string Id
        {
            get => _id;

            set => SetProperty(ref _id, value);
        }

        public string Id2
        {
            get => _id2;

            set => SetProperty(ref _id2, value);
        }

        public bool InstallCompleted
        {
            get => _installCompleted;

            set => SetProperty(ref _installCompleted, value);
        }

        public DateTimeOffset InstallDate
        {
            get => _installedDate;

            set => SetProperty(ref _installedDate, value);
        }

        public string Message
        {
            get => _message;

            set => SetProperty(ref _message, value);
        }

        public string Name
        {
            get => _name;

            set => SetProperty(ref _name, value);
        }

        public int Progress
        {
            get => _progress;

            set => SetProperty(ref _progress, value);
        }

        public bool ShowInHistory
        {
            get => _showInHistory;

            set => SetProperty(ref _showInHistory, value);
        }

        /// <summary>
        /// Stored through SetProperty like the other properties; IsInstallationCompleted reads it
        /// afresh on each call.
        /// </summary>
        public ApplicationInstallStatus Status
        {
            get => _status;

            set
            {
                SetProperty(ref _status, value);
                OnPropertyChanged(nameof(Status));
            }
        }

        public string Version
        {
            get => _version;

            set => SetProperty(ref _version, value);
        }

        public string ApplicationId
        {
            get => _applicationId;

            set => SetProperty(ref _applicationId, value);
        }

        public long Size
        {
            get => _size;

            set => SetProperty(ref _size, value);
        }

        /// <summary>
        /// Returns the instance itself, so a binding path through Details reaches this same object
        /// and its notifications.
        /// </summary>
        public ProcessedApplicationStatus Details => this;

        /// <summary>
        /// One-line summary of Id, Name, Status, Progress and ApplicationId, with Status printed as
        /// its enum name.
        /// </summary>
        public override string ToString()
        {
            return $"ID {Id}, Name {Name}, Status {Status}, Progress {Progress}, ApplicationId {ApplicationId}";
        }

        /// <summary>
        /// Reads Status only, not the InstallCompleted flag, so the two can disagree. True for the
        /// listed installed, removed, scheduled or failed-update statuses; Installing, Downloading,
        /// Paused, PendingApproval and any other unlisted status give false. Example: UpdateFailed
        /// gives true and Installing gives false.
        /// </summary>
        public bool IsInstallationCompleted() => Status == ApplicationInstallStatus.PartiallyInstalled ||
                Status == ApplicationInstallStatus.Installed ||
                 Status == ApplicationInstallStatus.NotInstalled ||
                 Status == ApplicationInstallStatus.Updating ||
                 Status == ApplicationInstallStatus.Removed ||
                 Status == ApplicationInstallStatus.Updated ||
                Status == ApplicationInstallStatus.DownloadScheduled ||
                Status == ApplicationInstallStatus.InstallScheduled ||
                Status == ApplicationInstallStatus.Updating ||
                Status == ApplicationInstallStatus.UpdateFailed;
    }
}
