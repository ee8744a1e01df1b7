using System;
using System.Collections.Generic;
using System.Text;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Having dynamic object for Sample schema
    /// SampleProperties will available for each Event Sample such as for Start Registered/ Registered etc
    /// </summary>
    [Serializable]
    public sealed class DynamicSample : BaseSample, IEquatable<DynamicSample>
    {
        /// <summary>
        /// These names are handed to the base constructor; the schema fields are hashed directly in
        /// GetSampleValueToComputeHash.
        /// </summary>
        private static readonly HashSet<string> IgnoredProperties = new HashSet<string>
        {
            "SchemaVersion",
            "SchemaName"
        };

        public DynamicSample() : base(IgnoredProperties)
        {
            // Default constructor: for serializer.
        }

        /// <summary>
        /// Name of the schema- common across all the device models for given sample type
        /// If we need/add further breakdown- increase the version and add/alter (only add if possible) the properties here too
        /// The corresponding table will have naming convention that will have SchemaVersion appended to SchemaName
        /// </summary>
        public string SchemaName { get; set; }

        /// <summary>
        /// Version used to identify correct table for bulk copy
        /// </summary>
        public string SchemaVersion { get; set; }

        /// <summary>
        /// The key is the name of the sample like "RecordTime", "Start Registered", "Complete Registered", "Erollment Completed"
        /// for Registration event type
        /// Value is the corresponding value (such as RecordTime will have corresponding DateTime value etc)
        /// </summary>
        public Dictionary<string, Object> SampleProperties { get; set; }

        /// <summary>
        /// Value check overload
        /// </summary>
        /// <param name="one">object one for comparison</param>
        /// <param name="other">object two for comparison</param>
        /// <returns>Result of the comparison</returns>
        public static bool operator == (DynamicSample one, DynamicSample other)
        {
            // Object.Equals handles nulls first, so two nulls are equal and one null is not,
            // before Equals(DynamicSample) runs.
            return Object.Equals(one, other);
        }

        /// <summary>
        /// Value check overload
        /// </summary>
        /// <param name="one">object one for comparison</param>
        /// <param name="other">object two for comparison</param>
        /// <returns>Result of the comparison</returns>
        public static bool operator != (DynamicSample one, DynamicSample other)
        {
            return !Object.Equals(one, other);
        }

        /// <summary>
        /// Check if the given object is equal to one on which it gets called
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>Result of the comparison</returns>
        public override bool Equals(Object obj)
        {
            // Any object that is not a DynamicSample becomes null here and compares as unequal.
            return this.Equals(obj as DynamicSample);
        }

        /// <summary>
        /// Check if the given object is equal to one on which it gets called
        /// </summary>
        /// <param name="other">Object to compare</param>
        /// <returns>Is the object same as before?</returns>
        public bool Equals(DynamicSample other)
        {
            // Equality looks only at SchemaName; two samples with different versions or properties
            // still count as equal.
            return other != null && this.SchemaName == other.SchemaName;
        }

        /// <summary>
        /// Returns the hashcode for the object
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The hash uses only SchemaName, to agree with Equals; samples that are equal always
            // share a hash code.
            if (this.SchemaName != null)
            {
                // Mixing in the type hash keeps a DynamicSample apart from a bare string of the
                // same name.
                return typeof(DynamicSample).GetHashCode() ^ this.SchemaName.GetHashCode();
            }
            return typeof(DynamicSample).GetHashCode();
        }

        /// <summary>
        /// Overridden to add all the schema version + sample properties
        /// </summary>
        /// <param name="stringBuilder">Common stringbuilder created in parent and modified here</param>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // SchemaName and SchemaVersion run together without a separator, so "Ab"+"1" and
            // "A"+"b1" give the same text.
            stringBuilder.Append(this.SchemaName);
            stringBuilder.Append(this.SchemaVersion);
            if (this.SampleProperties != null)
            {
                // Properties are hashed in dictionary order, so the same pairs added in another
                // order may hash differently.
                foreach (var property in this.SampleProperties)
                {
                    // Each pair is written as "key:value", for example RecordTime and 5 become
                    // "RecordTime:5"; a null value leaves just "RecordTime:".
                    stringBuilder.AppendFormat("{0}:{1}", property.Key, property.Value);
                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<DynamicSample>
        {
            internal static readonly Validator Instance = new Validator();

            private Validator()
            {
                // All three fields must be present and non-empty; an empty property dictionary
                // fails too.
                _ = this.RuleFor(s => s.SchemaName)
                        .NotNull()
                        .NotEmpty();

                _ = this.RuleFor(s => s.SchemaVersion)
                        .NotNull()
                        .NotEmpty();

                _ = this.RuleFor(s => s.SampleProperties)
                        .NotNull()
                        .NotEmpty();
            }
        }
    }
}
