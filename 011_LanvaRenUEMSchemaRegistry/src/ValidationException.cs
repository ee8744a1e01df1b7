using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.Serialization;
using System.Text.Encodings.Web;
using System.Text.Json;

using LanvaRen.UEM.SchemaRegistry;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// Represent a validation exception that encapsulates error(s) found during model validation.
    /// </summary>
    [Serializable]
    public sealed class ValidationException : Exception
    {
        private static readonly JsonSerializerOptions DefaultJsonSerializerOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Instantiates a new instance of <see cref="ValidationException"/>.
        /// </summary>
        /// <param name="type">The type the validation error originated from.</param>
        /// <param name="errors">The error contents in hierarchical dictionary.</param>
        /// <param name="innerException">The inner exception, if any.</param>
        /// <exception cref="ArgumentNullException"><paramref name="errors"/> is <c>null</c>.</exception>
        public ValidationException(Type type, IReadOnlyDictionary<string, object> errors, Exception innerException = null)
            : base(BuildMessage(type, errors), innerException)
        {
            // The message is built in the base call before this check runs, so a null errors
            // argument is serialized as null first and only then throws.
            ArgCheck.ThrowIfNull(errors, nameof(errors));

            this.Errors = errors;
        }

        private ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // A missing or mistyped stored value falls back to an empty map, so Errors is never
            // null after deserialization.
            var errors = info.GetValue(nameof(this.Errors), typeof(IReadOnlyDictionary<string, object>)) as IReadOnlyDictionary<string, object>;
            if (errors == null)
            {
                errors = ImmutableDictionary<string, object>.Empty;
            }

            this.Errors = errors;
        }

        /// <summary>
        /// Gets the error found during model validation.
        /// </summary>
        public IReadOnlyDictionary<string, object> Errors { get; }

        /// <inheritdoc/>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Errors is stored as an object graph, so its values must be serializable for
            // formatter serialization to succeed.
            info.AddValue(nameof(this.Errors), this.Errors);

            base.GetObjectData(info, context);
        }

        private static string BuildMessage(Type type, IReadOnlyDictionary<string, object> errors)
        {
            // The message is JSON, for example {"Path":"Ns.Type","Errors":{...}}. A null type
            // yields an empty Path.
            return JsonSerializer.Serialize(new
            {
                Path = $"{type}",
                Errors = errors
            }, DefaultJsonSerializerOptions);
        }
    }
}
