/*
 * Checks that every name in a device attribute's IncludeProperties is a public property of the
 * attribute's runtime type. Unknown names are reported as one validation failure. Property lists
 * are cached per type in a shared dictionary, and a single static Instance serves all callers.
 */
using FluentValidation;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class IncludePropertiesValidator : AbstractValidator<IDeviceAttribute>
    {
        internal const string IncludePropertiesError = "Invalid {0}: {1} specified.";

        internal static readonly ConcurrentDictionary<Type, PropertyInfo[]> SamplePropertiesDict = new ConcurrentDictionary<Type, PropertyInfo[]>();

        internal static IncludePropertiesValidator Instance { get; } = new IncludePropertiesValidator();

        internal IncludePropertiesValidator()
        {
            _ = RuleFor(sample => sample).Custom((sample, context) =>
              {
                  Type sampleType = sample.GetType();
                  // Names come from the runtime type, so a subclass's extra properties count as
                  // valid. Matching is case-sensitive.
                  var propertyNames = GetProperties(sampleType).Select(p => p.Name);
                  // Except yields distinct names, so a name listed twice is reported once.
                  // IncludeProperties must not be null, since Except throws on a null source.
                  var invalidProperties = sample.IncludeProperties.Except(propertyNames);

                  if (invalidProperties.Any())
                  {
                      // For IncludeProperties ["Latitude","Foo"] on GpsCoordinateSample, this
                      // gives "Invalid IncludeProperties: Foo specified."
                      var error = string.Format(IncludePropertiesError, "IncludeProperties", string.Join(",", invalidProperties));
                      context.AddFailure(new FluentValidation.Results.ValidationFailure(nameof(sample.IncludeProperties), IncludePropertiesError)
                      {
                          PropertyName = nameof(sample.IncludeProperties),
                          ErrorMessage = error,
                          CustomState = new Tuple<string, string>(SampleCollection.GetSampleName(sampleType), error)
                      });
                  }
              });
        }

        internal static PropertyInfo[] GetProperties(Type sampleType)
        {
            // GetOrAdd may run the factory more than once under contention, but the arrays are
            // equal and one is kept per type.
            return SamplePropertiesDict.GetOrAdd(sampleType, t => t.GetProperties());
        }
    }
}
