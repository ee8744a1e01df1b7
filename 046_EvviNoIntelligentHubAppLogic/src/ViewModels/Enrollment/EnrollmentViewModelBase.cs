/*
 * Shared base for enrollment page view models. Every helper looks up the current EnrollmentRequest
 * in HubMessageQueue by Request_Id and falls back to an empty, null or unknown result when no such
 * request is queued. SetError turns the request's error code or error message into localized
 * ErrorText and sets its visibility. The TryGet helpers give derived pages field values, cached
 * values, selection lists and selection defaults. Derived pages call these from their own
 * SetRequestData.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using EvviNo.Hub.HubApi.Enrollment;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

    /// <summary>
    /// Derived pages get the resource loader from here. The ownership page also keeps its own
    /// reference.
    /// </summary>
    public abstract class EnrollmentViewModelBase : HubViewModelBase
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"><see cref="ILogger"/></param>
        /// <param name="uiDispatcher"><see cref="IUIDispatcher"/></param>
        /// <param name="hubMessageQueue"><see cref="IHubMessageQueue"/></param>
        /// <param name="resourceLoader"><see cref="IResourceLoader"/></param>
        protected EnrollmentViewModelBase(ILogger<EnrollmentViewModelBase> logger, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IResourceLoader resourceLoader) : base(logger, uiDispatcher, hubMessageQueue)
        {
            // Validation happens before assignment, so ResourceLoader is set only to an object
            // that passed the check.
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            this.ResourceLoader = resourceLoader;
        }

        /// <summary>
        /// Public, so views and other code can reach the same loader that SetError uses.
        /// </summary>
        public IResourceLoader ResourceLoader { get; }

        /// <summary>
        /// Overrides <see cref="SetError"/>
        /// </summary>
        protected internal override void SetError()
        {
            // With no queued request, the else branch clears the error text and hides it.
            if (this.HubMessageQueue.TryGetRequest(this.Request_Id, out EnrollmentRequest enrollmentRequest))
            {
                int? errorCode = enrollmentRequest.GetErrorCode();
                // A numeric code takes precedence over the message, but only when HubErrorCode
                // defines that value. The enum name is then used as the resource key.
                if (errorCode.HasValue && Enum.IsDefined(typeof(HubErrorCode), errorCode.Value))
                {
                    HubErrorCode hubErrorCode = (HubErrorCode)errorCode.Value;
                    this.ErrorText = this.ResourceLoader.GetString(hubErrorCode.ToString());
                }
                else
                {
                    // This is reached when the code is missing or undefined. The message itself is
                    // then tried as an enum name.
                    string errorMessage = enrollmentRequest.GetErrorMessage();
                    // An empty message falls back to the generic "UnknownTitle/Text" resource.
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        this.ErrorText = this.ResourceLoader.GetString("UnknownTitle/Text");
                    }
                    else if (Enum.TryParse<HubErrorCode>(errorMessage, out HubErrorCode hubErrorCode) && Enum.IsDefined(typeof(HubErrorCode), errorMessage))
                    {
                        // Both checks must pass. TryParse accepts a numeric string such as "7",
                        // but IsDefined with a string matches names only, so "7" fails it and is
                        // shown raw on the next branch.
                        this.ErrorText = this.ResourceLoader.GetString(hubErrorCode.ToString());
                    }
                    else
                    {
                        this.ErrorText = errorMessage;
                    }
                }

                // Visibility comes from HasError, independently of the text chosen above. Text can
                // therefore be filled in yet stay hidden.
                this.ErrorTextVisible = enrollmentRequest.HasError();
            }
            else
            {
                this.ErrorText = string.Empty;
                this.ErrorTextVisible = false;
            }
        }

        protected bool TryGetCachedData(EnrollmentField enrollmentField, out string cachedData)
        {
            // A missing request and an empty cached value both give false, with cachedData set to
            // an empty string.
            cachedData = this.HubMessageQueue.TryGetRequest(this.Request_Id, out EnrollmentRequest enrollmentRequest) ? enrollmentRequest.GetCachedValue(enrollmentField) : string.Empty;
            return !string.IsNullOrEmpty(cachedData);
        }

        /// <summary>
        /// Get Field value.
        /// </summary>
        /// <param name="enrollmentField"><see cref="EnrollmentField"/>.</param>
        /// <param name="fieldValue">fieldValue.</param>
        /// <returns>True if field with <paramref name="enrollmentField"/> exists and value is not empty.</returns>
        protected bool TryGetFieldValue(EnrollmentField enrollmentField, out string fieldValue)
        {
            // Works like TryGetCachedData but reads the live field value. Callers cannot tell a
            // missing request from an empty field.
            fieldValue = this.HubMessageQueue.TryGetRequest(this.Request_Id, out EnrollmentRequest enrollmentRequest) ? enrollmentRequest.GetFieldValue(enrollmentField) : string.Empty;
            return !string.IsNullOrEmpty(fieldValue);
        }

        /// <summary>
        /// Get Selection field record values.
        /// </summary>
        /// <param name="enrollmentField"><see cref="EnrollmentField"/>.</param>
        /// <param name="fieldValues">fieldValues.</param>
        /// <returns>True if a request for the current id exists.</returns>
        protected bool TryGetSelectionValues(EnrollmentField enrollmentField, out IEnumerable<string> fieldValues)
        {
            // Returns true whenever the request exists, even if the list it returns is empty.
            // Callers must still handle the contents.
            if (this.HubMessageQueue.TryGetRequest(this.Request_Id, out EnrollmentRequest enrollmentRequest))
            {
                fieldValues = enrollmentRequest.GetDataSelectionValues(enrollmentField);
                return true;
            }

            // Callers get null here, not an empty sequence.
            fieldValues = null;
            return false;
        }

        /// <summary>
        /// Get Selection field Default Option.
        /// </summary>
        /// <param name="enrollmentField"><see cref="EnrollmentField"/>.</param>
        /// <param name="defaultSelectionValue">Default Selected Option.</param>
        /// <returns>True if a request for the current id exists.</returns>
        protected bool TryGetSelectionDefaultValue(EnrollmentField enrollmentField, out string defaultSelectionValue)
        {
            // Also true for any existing request, even with an empty default. This is why the
            // ownership page checks the value for emptiness before parsing it.
            if (this.HubMessageQueue.TryGetRequest(this.Request_Id, out EnrollmentRequest enrollmentRequest))
            {
                defaultSelectionValue = enrollmentRequest.GetDataSelectionDefaultValue(enrollmentField);
                return true;
            }

            defaultSelectionValue = string.Empty;
            return false;
        }

        protected EnrollmentStep GetEnrollmentStep()
        {
            if (this.HubMessageQueue.TryGetRequest(this.Request_Id, out EnrollmentRequest enrollmentRequest))
            {
                return enrollmentRequest.Step;
            }
            // StepUnknown stands for "no request queued for this id".
            return EnrollmentStep.StepUnknown;
        }
    }
}
