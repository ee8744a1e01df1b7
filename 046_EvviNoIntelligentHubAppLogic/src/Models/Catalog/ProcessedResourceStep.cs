/*
 * Describes one step of a resource: its identity, status, error details and event metadata. Every
 * property goes through SetProperty, so a bound view follows updates to an existing step in place.
 * It repeats ResourceUuid, ResourceName and ResourceVersion, the same fields
 * ProcessedResourceStatus holds for the resource as a whole.
 */
using System;
using Microsoft.Toolkit.Mvvm.ComponentModel;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class ProcessedResourceStep : ObservableObject
    {
        string _stepName;

        /// <summary>
        /// StepId and ResourceUuid are Guids and read as Guid.Empty until set, while NextStepUuid
        /// is held as a plain string and is not parsed.
        /// </summary>
        Guid _stepId;

        Guid _resourceUuid;

        string _resourceName;

        string _resourceVersion;

        string _stepStatus;

        /// <summary>
        /// ErrorMessage, ErrorCode and ExecutionErrorCode are independent strings; nothing here
        /// ties them to StepStatus or checks them.
        /// </summary>
        string _errorMessage;

        string _errorCode;

        string _executionId;

        string _executionErrorCode;

        /// <summary>
        /// SampleReportedTime, ModifiedTime and EventTime are strings stored as given; no parsing
        /// or ordering happens here.
        /// </summary>
        string _sampleReportedTime;

        string _modifiedTime;

        string _eventTime;

        string _correlationId;

        string _eventSource;

        string _nextStepUuid;

        public string StepName
        {
            get => _stepName;

            set => SetProperty(ref _stepName, value);
        }

        public Guid StepId
        {
            get => _stepId;

            set => SetProperty(ref _stepId, value);
        }

        public Guid ResourceUuid
        {
            get => _resourceUuid;

            set => SetProperty(ref _resourceUuid, value);
        }

        public string ResourceName
        {
            get => _resourceName;

            set => SetProperty(ref _resourceName, value);
        }

        public string ResourceVersion
        {
            get => _resourceVersion;

            set => SetProperty(ref _resourceVersion, value);
        }

        public string StepStatus
        {
            get => _stepStatus;

            set => SetProperty(ref _stepStatus, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;

            set => SetProperty(ref _errorMessage, value);
        }

        public string ErrorCode
        {
            get => _errorCode;

            set => SetProperty(ref _errorCode, value);
        }

        public string ExecutionId
        {
            get => _executionId;

            set => SetProperty(ref _executionId, value);
        }

        public string ExecutionErrorCode
        {
            get => _executionErrorCode;

            set => SetProperty(ref _executionErrorCode, value);
        }

        public string SampleReportedTime
        {
            get => _sampleReportedTime;

            set => SetProperty(ref _sampleReportedTime, value);
        }

        public string ModifiedTime
        {
            get => _modifiedTime;

            set => SetProperty(ref _modifiedTime, value);
        }

        public string NextStepUuid
        {
            get => _nextStepUuid;

            set => SetProperty(ref _nextStepUuid, value);
        }

        public string EventSource
        {
            get => _eventSource;

            set => SetProperty(ref _eventSource, value);
        }

        public string CorrelationId
        {
            get => _correlationId;

            set => SetProperty(ref _correlationId, value);
        }

        public string EventTime
        {
            get => _eventTime;

            set => SetProperty(ref _eventTime, value);
        }

        /// <summary>
        /// Includes ErrorMessage, which prints as empty when null because string interpolation
        /// renders null as nothing.
        /// </summary>
        public override string ToString()
        {
            return $"StepId {StepId}, Name {StepName}, Status {StepStatus}, Error {ErrorMessage}";
        }
    }
}
