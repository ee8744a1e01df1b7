/*
 * Reads values out of an EnrollmentRequest so callers need not null-check its lists. A Has* check
 * guards each lookup, which scans the plain fields, the data selections or the cached fields for
 * an entry whose Field matches. A missing list or no match yields string.Empty or an empty
 * sequence, and only GetErrorCode can return null.
 */
using System.Collections.Generic;
using EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions
{
    public static class EnrollmentExtensions
    {
        // Request
        public static bool HasFields(this EnrollmentRequest request)
        {
            // With ?. a null list gives a null int?, and null > 0 is false, so a null list and an
            // empty list both report false.
            return request.DataField?.Count > 0;
        }

        public static bool HasDataSelections(this EnrollmentRequest request)
        {
            return request.DataSelection?.Count > 0;
        }

        public static bool HasCachedData(this EnrollmentRequest request)
        {
            return request.CachedData?.DataField?.Count > 0;
        }

        /// <summary>
        /// Among the Has* checks, only this one accepts a null request; it is true when the cached
        /// data has a non-empty message or a non-zero code.
        /// </summary>
        public static bool HasError(this EnrollmentRequest request)
        {
            return request?.CachedData != null
                    && (!string.IsNullOrEmpty(request.CachedData.ErrorMessage)
                        || request.CachedData.ErrorCode != 0);
        }

        /// <summary>
        /// Returns the first match, so a later duplicate of the same field is ignored.
        /// </summary>
        public static string GetFieldValue(this EnrollmentRequest request, EnrollmentField field)
        {
            if (request.HasFields())
            {
                foreach (var dataField in request.DataField)
                {
                    if (field == dataField.Field)
                    {
                        return dataField.FieldValue;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until the result is enumerated, and the values of every
        /// matching selection are chained, not only the first one's.
        /// </summary>
        public static IEnumerable<string> GetDataSelectionValues(this EnrollmentRequest request, EnrollmentField field)
        {
            if (request.HasDataSelections())
            {
                foreach (var dataSelection in request.DataSelection)
                {
                    if (field == dataSelection.Field)
                    {
                        foreach (var value in dataSelection.Value)
                        {
                            yield return value;
                        }
                    }
                }
            }
        }

        public static string GetDataSelectionDefaultValue(this EnrollmentRequest request, EnrollmentField field)
        {
            if (request.HasDataSelections())
            {
                foreach (var dataSelection in request.DataSelection)
                {
                    if (field == dataSelection.Field)
                    {
                        return dataSelection.DefaultValue;
                    }
                }
            }

            return string.Empty;
        }

        public static string GetCachedValue(this EnrollmentRequest request, EnrollmentField field)
        {
            if (request.HasCachedData())
            {
                foreach (var cachedDataField in request.CachedData.DataField)
                {
                    if (field == cachedDataField.Field)
                    {
                        return cachedDataField.FieldValue;
                    }
                }
            }

            return string.Empty;
        }

        public static string GetErrorMessage(this EnrollmentRequest request)
        {
            return request?.CachedData?.ErrorMessage ?? string.Empty;
        }

        public static int? GetErrorCode(this EnrollmentRequest request)
        {
            // Null when CachedData is missing, so "nothing cached" differs from a cached code of
            // 0; unlike GetErrorMessage, a null request throws here.
            return request.CachedData?.ErrorCode;
        }
    }
}
