/*
 * Adds a data field holding the next step's VidmServerUrl to an enrollment request. Nothing is
 * added when that step is null or its URL is null, empty or whitespace.
 */
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity
{
    public static class EnrollmentRequestExtensions
    {
        public static void AddTenantUrl(this EnrollmentRequest request, EnrollmentNextStep nextStep)
        {
            if (string.IsNullOrWhiteSpace(nextStep?.VidmServerUrl))
            {
                return;
            }

            request.DataField.Add(new EnrollmentDataField
            {
                Field = EnrollmentField.VMWARETENANTURL,
                FieldValue = nextStep.VidmServerUrl
            });
        }
    }
}
