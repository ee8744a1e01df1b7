/*
 * Reports script execution results for a transaction: a partial flag, current and previous
 * transaction IDs, and a list of per-script attributes. Each of these is serialised under
 * snake_case names for both DataContract and System.Text.Json. GetSampleValueToComputeHash reduces
 * the header fields and selected attributes of every script to one string, and the nested
 * validator applies the script attribute validator to each list entry.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using LanvaRen.UEM.DeviceSampling.Models.V2.Scripts;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Text;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent
{
    [DataContract]
#nullable enable
    public class ScriptSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.ScriptSample;

        #region IsPartial
        /// <summary>
        /// A custom converter handles this flag on the System.Text.Json path, while the DataMember
        /// name covers DataContract serialisation.
        /// </summary>
        [DataMember(Name = "is_partial")]
        [JsonPropertyName("is_partial")]
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsPartial { get; set; }

        #endregion IsPartial

        #region CurrentTransactionId

        [DataMember(Name = "current_transaction_id")]
        [JsonPropertyName("current_transaction_id")]
        public Guid CurrentTransactionId { get; set; }

        #endregion CurrentTransactionId

        #region PreviousTransactionId

        [DataMember(Name = "previous_transaction_id")]
        [JsonPropertyName("previous_transaction_id")]
        public Guid PreviousTransactionId { get; set; }

        #endregion PreviousTransactionId


        #region Scripts

        [DataMember(Name = "scripts")]
        [JsonPropertyName("scripts")]
        public List<ScriptAttributes>? Scripts { get; set; }

        #endregion Scripts


        /// <summary>
        /// The bool appends as True or False and each transaction Guid in its standard hyphenated
        /// form. Eight fields per script are then appended in the order below, so changing that
        /// order changes the string for the same scripts.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(this.SampleType);
            stringBuilder.Append(this.IsPartial);
            stringBuilder.Append(this.CurrentTransactionId);
            stringBuilder.Append(this.PreviousTransactionId);

            if (Scripts != null)
            {
                foreach (var item in Scripts)
                {
                    stringBuilder.Append(item.WorkflowUuid);
                    stringBuilder.Append(item.ScriptUuid);
                    stringBuilder.Append(item.Version);
                    stringBuilder.Append(item.Name);
                    stringBuilder.Append(item.ReturnCode);
                    stringBuilder.Append(item.ExecutedAt);
                    stringBuilder.Append(item.ExecutionTime);
                    stringBuilder.Append(item.Status);
                }
            }

            return stringBuilder.ToString();
        }


        internal sealed class Validator : AbstractValidator<ScriptSample>
        {
            private Validator()
            {
                // With a null Scripts list the condition skips every validator in the chain, so no
                // errors are reported.
                RuleForEach(s => s.Scripts).SetValidator(ScriptAttributes.Validator.Instance).When(s => s.Scripts != null, ApplyConditionTo.AllValidators);
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
