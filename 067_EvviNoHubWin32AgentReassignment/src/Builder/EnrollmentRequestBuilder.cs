/*
 * Collects an enrollment step, an optional cached error message and a set of field/value pairs
 * through chained calls, then turns them into one EnrollmentRequest. Build clears everything
 * afterwards, so the same builder can be reused for the next request.
 */
using EvviNo.Hub.HubApi.Enrollment;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviNo.Hub.Win32Agent.Reassignment.Builder
{
    public class EnrollmentRequestBuilder : IEnrollmentRequestBuilder
    {
        /// <summary>
        /// Keyed by field, so each EnrollmentField can appear once per request; Reset replaces this
        /// with a new dictionary rather than clearing it.
        /// </summary>
        private Dictionary<EnrollmentField, string> enrollmentFields;
        private EnrollmentStep enrollmentStep;
        private string errorMessage;

        public EnrollmentRequestBuilder()
        {
            enrollmentFields = new Dictionary<EnrollmentField, string>();
        }

        public EnrollmentRequestBuilder WithStep(EnrollmentStep step)
        {
            enrollmentStep = step;
            return this;
        }

        public EnrollmentRequestBuilder WithCachedErrorMessage(string errorMessage)
        {
            this.errorMessage = errorMessage;
            return this;
        }

        /// <summary>
        /// A null condition counts as false, so the message is left unchanged.
        /// </summary>
        public EnrollmentRequestBuilder WithCachedErrorMessage(string errorMessage, Func<bool> condition)
        {
            if (condition != null && condition.Invoke())
            {
                this.errorMessage = errorMessage;
            }

            return this;
        }

        public EnrollmentRequestBuilder WithFieldKvp(EnrollmentField field, string value)
        {
            // Dictionary.Add throws ArgumentException if the same field is added twice before
            // Build.
            enrollmentFields.Add(field, value);
            return this;
        }

        public EnrollmentRequest Build()
        {
            // This projection is lazy, but Reset swaps in a new dictionary instead of clearing
            // this one, so the pairs stay readable whenever DataField.Add enumerates them.
            var kvp = enrollmentFields.Select(x => new EnrollmentDataField()
            {
                Field = x.Key,
                FieldValue = x.Value,
            });

            var enrollmentRequest = new EnrollmentRequest()
            {
                Step = enrollmentStep,
                CachedData = errorMessage != null ? new EnrollmentData() { ErrorMessage = errorMessage } : null,
            };

            enrollmentRequest.DataField.Add(kvp);

            Reset();

            return enrollmentRequest;
        }

        private void Reset()
        {
            // Sets the step back to the enum's zero value.
            enrollmentStep = 0;
            enrollmentFields = new Dictionary<EnrollmentField, string>();
            errorMessage = null;
        }
    }
}
