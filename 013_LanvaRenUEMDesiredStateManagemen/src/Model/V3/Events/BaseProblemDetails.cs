using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events
{
    /// <summary>
    ///     典型的 &#x60;API Error Response&#x60;定义
    /// </summary>
    [DataContract(Name = "BaseProblemDetails")]
    public class BaseProblemDetails : IEquatable<BaseProblemDetails>, IValidatableObject
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="BaseProblemDetails" /> class.
        /// </summary>
        /// <param name="title">title.</param>
        /// <param name="status">status.</param>
        /// <param name="activityId">activityId.</param>
        /// <param name="code">code (required, default to 0).</param>
        /// <param name="errors">errors.</param>
        public BaseProblemDetails(string title = default, int? status = default, string activityId = default,
            int code = 0, Dictionary<string, List<string>> errors = default)
        {
            Title = title;
            Status = status;
            ActivityId = activityId;
            Code = code;
            Errors = errors;
        }

        /// <summary>
        ///     Gets or Sets Title
        /// </summary>
        [DataMember(Name = "title", EmitDefaultValue = true)]
        public string Title { get; set; }

        /// <summary>
        ///     Gets or Sets Status
        /// </summary>
        [DataMember(Name = "status", EmitDefaultValue = true)]
        public int? Status { get; set; }

        /// <summary>
        ///     Gets or Sets ActivityId
        /// </summary>
        [DataMember(Name = "activity_id", EmitDefaultValue = true)]
        public string ActivityId { get; set; }

        /// <summary>
        ///     Gets or Sets Code
        /// </summary>
        [DataMember(Name = "code", EmitDefaultValue = false)]
        public int Code { get; set; }

        /// <summary>
        ///     Gets or Sets Errors
        /// </summary>
        [DataMember(Name = "errors", EmitDefaultValue = true)]
        public Dictionary<string, List<string>> Errors { get; set; }

        /// <summary>
        ///     Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class BaseProblemDetails {\n");
            sb.Append("  Title: ").Append(Title).Append("\n");
            sb.Append("  Status: ").Append(Status).Append("\n");
            sb.Append("  ActivityId: ").Append(ActivityId).Append("\n");
            sb.Append("  Code: ").Append(Code).Append("\n");
            sb.Append("  Errors: ").Append(Errors).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        ///     Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() => JsonConvert.SerializeObject(this, Formatting.Indented);

        /// <summary>
        ///     Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input) => Equals(input as BaseProblemDetails);

        /// <summary>
        ///     Returns true if BaseProblemDetails instances are equal
        /// </summary>
        /// <param name="input">Instance of BaseProblemDetails to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(BaseProblemDetails input)
        {
            if (input == null)
            {
                return false;
            }

            return
                (Title == input.Title ||
                 Title != null &&
                 Title.Equals(input.Title)
                ) &&
                (Status == input.Status ||
                 Status != null &&
                 Status.Equals(input.Status)
                ) &&
                (ActivityId == input.ActivityId ||
                 ActivityId != null &&
                 ActivityId.Equals(input.ActivityId)
                ) &&
                (Code == input.Code ||
                 Code.Equals(input.Code)
                ) &&
                (Errors == input.Errors ||
                 Errors != null &&
                 input.Errors != null &&
                 Errors.SequenceEqual(input.Errors)
                );
        }

        /// <summary>
        ///     Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            var hashCode = 41;

            if (Title != null)
            {
                hashCode = hashCode * 59 + Title.GetHashCode();
            }

            if (Status != null)
            {
                hashCode = hashCode * 59 + Status.GetHashCode();
            }

            if (ActivityId != null)
            {
                hashCode = hashCode * 59 + ActivityId.GetHashCode();
            }

            hashCode = hashCode * 59 + Code.GetHashCode();
            if (Errors != null)
            {
                hashCode = hashCode * 59 + Errors.Aggregate(0, (h, kv) => h * 31 + (kv.Key.GetHashCode() ^ (kv.Value == null ? 0 : kv.Value.GetHashCode())));
            }

            return hashCode;
        }

        /// <summary>
        ///     To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }
}
