/*
 * Declares a fluent builder for enrollment requests: each With method returns the concrete
 * EnrollmentRequestBuilder so calls chain, and Build ends the chain.
 */
using System;
using EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.Hub.Win32Agent.Reassignment.Builder
{
    public interface IEnrollmentRequestBuilder
    {
        EnrollmentRequestBuilder WithStep(EnrollmentStep step);

        EnrollmentRequestBuilder WithFieldKvp(EnrollmentField field, string value);

        EnrollmentRequestBuilder WithCachedErrorMessage(string errorMessage);

        EnrollmentRequestBuilder WithCachedErrorMessage(string errorMessage, Func<bool> condition);

        EnrollmentRequest Build();
    }
}
