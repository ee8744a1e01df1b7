/*
 * Groups several interrogator samples into one. Add records each entry and ORs its type into the
 * group's SampleType. The group's hash text is its combined type followed by each entry's own hash
 * text, written into one builder. Its validator checks each entry with that entry's own nested
 * validator, which it finds once per type through reflection and compiles into a cached delegate.
 */
using FluentValidation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class InterdependentSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Starts at the zero value of SampleTypes, and Add ORs each entry's type into it.
        /// SampleType is thus the bitwise OR of all entries' types, or zero for an empty group.
        /// </summary>
        private SampleTypes sampleType = new SampleTypes();

        /// <summary>
        /// The list itself is never replaced. Calling Entries.Add directly bypasses Add and leaves
        /// SampleType without that entry's type.
        /// </summary>
        public List<InterrogatorTypedSample> Entries { get; } = new List<InterrogatorTypedSample>();

        public override SampleTypes SampleType => sampleType;

        /// <summary>
        /// Returns this, so calls can be chained. A duplicate entry is stored again, and ORing the
        /// same type twice changes nothing.
        /// </summary>
        public InterdependentSample Add(InterrogatorTypedSample interrogatorTypedSampleEntity)
        {
            Entries.Add(interrogatorTypedSampleEntity);
            sampleType |= interrogatorTypedSampleEntity.SampleType;
            return this;
        }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            _ = stringBuilder.Append(SampleType);
            if (Entries != null)
            {
                foreach (var item in Entries)
                {
                    // Each entry appends into the shared builder. Its returned string is discarded
                    // because the final ToString already contains it.
                    _ = item.GetSampleValueToComputeHash(stringBuilder);
                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<InterdependentSample>
        {
            private static readonly ConcurrentDictionary<Type, Func<InterrogatorTypedSample, FluentValidation.Results.ValidationResult>> ValidateMethodMap =
                new ConcurrentDictionary<Type, Func<InterrogatorTypedSample, FluentValidation.Results.ValidationResult>>();

            private Validator()
            {
                _ = RuleForEach(s => s.Entries).Custom((s, c) =>
                  {
                      // An entry is skipped with no failure if its type is missing from the map or
                      // if the mapped type has no nested validator.
                      if (!InterrogatorCollection.InterdependentSamplesMap.TryGetValue(s.SampleType, out var sampleSet) // validate the sample types are allowed to group
                       || !TryGetValidateFunction(sampleSet.Item2, out var validateFunc))
                      {
                          return;
                      }

                      // The entry must be an instance of the mapped type, because the compiled
                      // delegate casts it before validating.
                      var result = validateFunc.Invoke(s);
                      foreach (var error in result.Errors)
                      {
                          c.AddFailure(error);
                      }
                  });
            }

            internal static Validator Instance { get; } = new Validator();

            private static bool TryGetValidateFunction(Type sampleType, out Func<InterrogatorTypedSample, FluentValidation.Results.ValidationResult> validateFunc)
            {
                // GetOrAdd also stores null for a type without a validator, so reflection runs
                // once per type either way.
                validateFunc = ValidateMethodMap.GetOrAdd(sampleType, type =>
                {
                    var sampleValidator = type.GetNestedType("Validator", BindingFlags.NonPublic);
                    if (sampleValidator == null)
                    {
                        return null;
                    }

                    var parameter = Expression.Parameter(typeof(InterrogatorTypedSample), "sample");
                    var convertedPara = Expression.Convert(parameter, type);
                    // Validator must have a non-public static Instance property. Otherwise
                    // GetProperty returns null and GetValue throws.
                    var validatorInstance = Expression.Constant(sampleValidator.GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
                    var validateMethod = sampleValidator.GetMethod("Validate", new[] { type });
                    // Builds sample => Instance.Validate((type)sample) and compiles it once, so
                    // later entries of this type skip reflection.
                    var expr = Expression.Lambda<Func<InterrogatorTypedSample, FluentValidation.Results.ValidationResult>>(
                        Expression.Call(validatorInstance, validateMethod, convertedPara), parameter);
                    return expr.Compile();
                });

                return validateFunc != null;
            }
        }
    }
}
