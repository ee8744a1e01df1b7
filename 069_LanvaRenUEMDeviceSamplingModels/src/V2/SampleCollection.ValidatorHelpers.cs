/*
 * Builds FluentValidation callbacks that run a child validator on a sample and copy each of its
 * failures into the parent validation context, tagging each failure with the sample's name and
 * message as custom state. The generic helper does the work, and the SampleCollection variant only
 * fixes the context type.
 */
using System;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public partial class SampleCollection
    {
        #region Validation
        private sealed partial class Validator : AbstractValidator<SampleCollection>
        {
            /// <summary>
            /// One shared instance, created on first use of the class.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();

            private static Action<TValidator, ValidationContext<TCollection>> ValidateAndUpdateCustomState<TValidator, TCollection>(IValidator<TValidator> validator, Type sampleType)
            {
                return (s, c) =>
                {
                    var results = validator.Validate(s).Errors;

                    // Failures are re-added to the outer context rather than returned; when the
                    // child validator reports none, nothing is added.
                    foreach (var result in results)
                    {
                        // CustomState holds an anonymous type, so its sampleName and ErrorMessage
                        // can be read only through reflection, dynamic access or serialization.
                        result.CustomState = new
                        {
                            sampleName = GetSampleName(sampleType),
                            ErrorMessage = result.ErrorMessage
                        };
                        c.AddFailure(result);
                    }
                };
            }

            private static Action<TValidator, ValidationContext<SampleCollection>> ValidateAndUpdateCustomStateForSampleCollection<TValidator>(IValidator<TValidator> validator, Type sampleType)
            {
                return ValidateAndUpdateCustomState<TValidator, SampleCollection>(validator, sampleType);
            }
        }
        #endregion
    }
}
