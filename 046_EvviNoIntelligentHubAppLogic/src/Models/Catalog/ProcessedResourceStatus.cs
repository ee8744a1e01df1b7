/*
 * Describes one resource and its steps. Notifying fields hold the name, the current step and the
 * overall status, while plain properties hold identifiers, counts and times. The Steps collection
 * starts empty, and its own ObservableCollection events report added or removed steps; replacing
 * the whole collection notifies through Steps. ResourceStepsCount is stored separately and is not
 * derived from Steps.
 */
using System;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class ProcessedResourceStatus : ObservableObject
    {
        string _resourceName;

        /// <summary>
        /// Created here, so Steps is non-null until a caller assigns null.
        /// </summary>
        ObservableCollection<ProcessedResourceStep> steps = new ObservableCollection<ProcessedResourceStep>();

        string _currentStepName;

        string _currentStepStatus;

        string _resourceStatus;

        public Guid ResourceUuid { get; set; }

        public string ResourceName
        {
            get => _resourceName;

            set => SetProperty(ref _resourceName, value);
        }

        public string CurrentStepName
        {
            get => _currentStepName;

            set => SetProperty(ref _currentStepName, value);
        }

        public string CurrentStepStatus
        {
            get => _currentStepStatus;

            set => SetProperty(ref _currentStepStatus, value);
        }

        public string ResourceVersion { get; set; }

        public string ResourceStatus
        {
            get => _resourceStatus;

            set => SetProperty(ref _resourceStatus, value);
        }

        public string ResourceType { get; set; }

        public int ResourceStepsCount { get; set; }

        /// <summary>
        /// The time values are kept as strings; nothing here parses or compares them.
        /// </summary>
        public string SampleReportedTime { get; set; }

        public string ModifiedTime { get; set; }

        public string EventSource { get; set; }

        public string CorrelationId { get; set; }

        public string EventTime { get; set; }

        public ObservableCollection<ProcessedResourceStep> Steps
        {
            get => steps;

            set => SetProperty(ref steps, value);
        }

        public override string ToString()
        {
            return $"ResourceUuid {ResourceUuid}, CorrelationId {CorrelationId}, Name {ResourceName}, Status {ResourceStatus}";
        }
    }
}
