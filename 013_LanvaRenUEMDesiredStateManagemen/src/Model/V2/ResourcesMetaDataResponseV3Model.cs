/*
 * Carries a resource metadata response: lists of resources, actions and resource types, a token,
 * seeded resources grouped by category, several override lists, a string metadata map and a
 * customer identifier. The constructor stores each argument directly in its property, and
 * Newtonsoft.Json reads and writes the properties through their DataMember names. Equals compares
 * the properties one at a time, and lists element by element in order. GetHashCode folds the
 * non-null properties into one integer. ToString gives a readable dump, ToJson gives an indented
 * JSON string, and Validate reports no errors.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Newtonsoft.Json honors the DataContract and DataMember attributes, so the snake_case names
    /// below are the JSON keys. Members with EmitDefaultValue = true are written as null when
    /// unset. When null, overrides, overridesv2, global_overrides and metadata are left out of the
    /// output.
    /// </summary>
    [DataContract(Name = "ResourcesMetaDataResponseV3Model")]
    public class ResourcesMetaDataResponseV3Model : System.IEquatable<ResourcesMetaDataResponseV3Model>, IValidatableObject
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesMetaDataResponseV3Model" /> class.
        /// </summary>
        /// <param name="resources">resources.</param>
        /// <param name="resourceActions">resourceActions.</param>
        /// <param name="token">token.</param>
        /// <param name="supportedTypes">supportedTypes.</param>
        /// <param name="serverSupportedResourceTypes">serverSupportedResourceTypes.</param>
        /// <param name="blockRemoveActionResourceTypes">blockRemoveActionResourceTypes.</param>
        /// <param name="seededResources">seededResources.</param>
        /// <param name="overrides">overrides.</param>
        /// <param name="overridesv2">overridesv2.</param>
        /// <param name="globalOverrides">globalOverrides.</param>
        /// <param name="metadata">metadata.</param>
        /// <param name="customerUuid">customerUuid.</param>
        public ResourcesMetaDataResponseV3Model(List<ResourceMetadataV2Model> resources = default(List<ResourceMetadataV2Model>), List<ResourceActionV2Model> resourceActions = default(List<ResourceActionV2Model>), string token = default(string), List<ResourceTypeV2> supportedTypes = default(List<ResourceTypeV2>), List<ResourceTypeV2> serverSupportedResourceTypes = default(List<ResourceTypeV2>), List<ResourceTypeV2> blockRemoveActionResourceTypes = default(List<ResourceTypeV2>), ResourcesMetaDataResponseV3ModelSeededResources seededResources = default(ResourcesMetaDataResponseV3ModelSeededResources), List<ResourceOverrideResponseV2Model> overrides = default(List<ResourceOverrideResponseV2Model>), List<ResourceOverrideV2ResponseV3Model> overridesv2 = default(List<ResourceOverrideV2ResponseV3Model>), List<GlobalOverrideResponseModel> globalOverrides = default(List<GlobalOverrideResponseModel>), Dictionary<string, string> metadata = default(Dictionary<string, string>), Guid? customerUuid = default(Guid?))
        {
            // Every parameter is optional and none is checked, so any property may be null after
            // construction. The lists and the dictionary are stored by reference, not copied, so
            // later changes the caller makes to those same objects show through here and in the
            // Equals result.
            this.Resources = resources;
            this.ResourceActions = resourceActions;
            this.Token = token;
            this.SupportedTypes = supportedTypes;
            this.ServerSupportedResourceTypes = serverSupportedResourceTypes;
            this.BlockRemoveActionResourceTypes = blockRemoveActionResourceTypes;
            // SeededResources is a single object holding per-category lists rather than a list
            // itself, so Equals compares it through its own Equals.
            this.SeededResources = seededResources;
            this.Overrides = overrides;
            this.Overridesv2 = overridesv2;
            this.GlobalOverrides = globalOverrides;
            this.Metadata = metadata;
            // CustomerUuid is a nullable Guid; a null value stays null and is written to JSON as
            // null because its member emits default values.
            this.CustomerUuid = customerUuid;
        }

        /// <summary>
        /// Gets or Sets Resources
        /// </summary>
        [DataMember(Name = "resources", EmitDefaultValue = true)]
        public List<ResourceMetadataV2Model> Resources { get; set; }

        /// <summary>
        /// Gets or Sets ResourceActions
        /// </summary>
        [DataMember(Name = "resource_actions", EmitDefaultValue = true)]
        public List<ResourceActionV2Model> ResourceActions { get; set; }

        /// <summary>
        /// Gets or Sets Token
        /// </summary>
        [DataMember(Name = "token", EmitDefaultValue = true)]
        public string Token { get; set; }

        /// <summary>
        /// Gets or Sets SupportedTypes
        /// </summary>
        [DataMember(Name = "supported_types", EmitDefaultValue = true)]
        public List<ResourceTypeV2> SupportedTypes { get; set; }

        /// <summary>
        /// Gets or Sets ServerSupportedResourceTypes
        /// </summary>
        [DataMember(Name = "server_supported_resource_types", EmitDefaultValue = true)]
        public List<ResourceTypeV2> ServerSupportedResourceTypes { get; set; }

        /// <summary>
        /// Gets or Sets BlockRemoveActionResourceTypes
        /// </summary>
        [DataMember(Name = "block_remove_action_resource_types", EmitDefaultValue = true)]
        public List<ResourceTypeV2> BlockRemoveActionResourceTypes { get; set; }

        /// <summary>
        /// Gets or Sets SeededResources
        /// </summary>
        [DataMember(Name = "seeded_resources", EmitDefaultValue = true)]
        public ResourcesMetaDataResponseV3ModelSeededResources SeededResources { get; set; }

        /// <summary>
        /// Gets or Sets Overrides
        /// </summary>
        [DataMember(Name = "overrides", EmitDefaultValue = false)]
        public List<ResourceOverrideResponseV2Model> Overrides { get; set; }

        /// <summary>
        /// Gets or Sets Overridesv2
        /// </summary>
        [DataMember(Name = "overridesv2", EmitDefaultValue = false)]
        public List<ResourceOverrideV2ResponseV3Model> Overridesv2 { get; set; }

        /// <summary>
        /// Gets or Sets GlobalOverrides
        /// </summary>
        [DataMember(Name = "global_overrides", EmitDefaultValue = false)]
        public List<GlobalOverrideResponseModel> GlobalOverrides { get; set; }

        /// <summary>
        /// Gets or Sets Metadata
        /// </summary>
        [DataMember(Name = "metadata", EmitDefaultValue = false)]
        public Dictionary<string, string> Metadata { get; set; }

        /// <summary>
        /// Gets or Sets CustomerUuid
        /// </summary>
        [DataMember(Name = "customer_uuid", EmitDefaultValue = true)]
        public Guid? CustomerUuid { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Builds a multi-line debug string with one "Name: value" line per property.
            // StringBuilder.Append(object) calls ToString on each value, so lists and the
            // dictionary show their type name rather than their items. A null property leaves the
            // text after the colon empty.
            StringBuilder sb = new StringBuilder();
            sb.Append("class ResourcesMetaDataResponseV3Model {\n");
            // Token has no line in this output, so a token value never appears in the text
            // returned here.
            sb.Append("  Resources: ").Append(Resources).Append("\n");
            sb.Append("  ResourceActions: ").Append(ResourceActions).Append("\n");
            sb.Append("  SupportedTypes: ").Append(SupportedTypes).Append("\n");
            sb.Append("  ServerSupportedResourceTypes: ").Append(ServerSupportedResourceTypes).Append("\n");
            sb.Append("  BlockRemoveActionResourceTypes: ").Append(BlockRemoveActionResourceTypes).Append("\n");
            sb.Append("  SeededResources: ").Append(SeededResources).Append("\n");
            sb.Append("  Overrides: ").Append(Overrides).Append("\n");
            sb.Append("  Overridesv2: ").Append(Overridesv2).Append("\n");
            sb.Append("  GlobalOverrides: ").Append(GlobalOverrides).Append("\n");
            sb.Append("  Metadata: ").Append(Metadata).Append("\n");
            // A null CustomerUuid appends nothing; a set one appends the Guid in its default
            // hyphenated format.
            sb.Append("  CustomerUuid: ").Append(CustomerUuid).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Serializes this object with Newtonsoft.Json using indentation, taking keys from the
            // DataMember names; because the method is virtual, a subclass can change the output.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast turns null, or any object of another type, into null, which the typed
            // overload then answers with false.
            return this.Equals(input as ResourcesMetaDataResponseV3Model);
        }

        /// <summary>
        /// Returns true if ResourcesMetaDataResponseV3Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ResourcesMetaDataResponseV3Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ResourcesMetaDataResponseV3Model input)
        {
            // A null argument is never equal; an instance compared with itself passes every
            // reference check below and returns true.
            if (input == null)
                return false;

            // Each property group must match, and && stops at the first mismatch. A group passes
            // when both sides are the same reference or both are null. Otherwise a list needs both
            // sides non-null and SequenceEqual, which walks the elements in order and compares
            // them with their Equals. For example, [A, B] and [B, A] are not equal, and a null
            // list never equals an empty one. Metadata is compared as a sequence of key/value
            // pairs in the dictionary's enumeration order, and Token uses case-sensitive string
            // equality.
            return
                (
                    this.Resources == input.Resources ||
                    this.Resources != null &&
                    input.Resources != null &&
                    this.Resources.SequenceEqual(input.Resources)
                ) &&
                (
                    this.ResourceActions == input.ResourceActions ||
                    this.ResourceActions != null &&
                    input.ResourceActions != null &&
                    this.ResourceActions.SequenceEqual(input.ResourceActions)
                ) &&
                (
                    this.Token == input.Token ||
                    (this.Token != null &&
                    this.Token.Equals(input.Token))
                ) &&
                (
                    this.SupportedTypes == input.SupportedTypes ||
                    this.SupportedTypes != null &&
                    input.SupportedTypes != null &&
                    this.SupportedTypes.SequenceEqual(input.SupportedTypes)
                ) &&
                (
                    this.ServerSupportedResourceTypes == input.ServerSupportedResourceTypes ||
                    this.ServerSupportedResourceTypes != null &&
                    input.ServerSupportedResourceTypes != null &&
                    this.ServerSupportedResourceTypes.SequenceEqual(input.ServerSupportedResourceTypes)
                ) &&
                (
                    this.BlockRemoveActionResourceTypes == input.BlockRemoveActionResourceTypes ||
                    this.BlockRemoveActionResourceTypes != null &&
                    input.BlockRemoveActionResourceTypes != null &&
                    this.BlockRemoveActionResourceTypes.SequenceEqual(input.BlockRemoveActionResourceTypes)
                ) &&
                (
                    this.SeededResources == input.SeededResources ||
                    (this.SeededResources != null &&
                    this.SeededResources.Equals(input.SeededResources))
                ) &&
                (
                    this.Overrides == input.Overrides ||
                    this.Overrides != null &&
                    input.Overrides != null &&
                    this.Overrides.SequenceEqual(input.Overrides)
                ) &&
                (
                    this.Overridesv2 == input.Overridesv2 ||
                    this.Overridesv2 != null &&
                    input.Overridesv2 != null &&
                    this.Overridesv2.SequenceEqual(input.Overridesv2)
                ) &&
                (
                    this.GlobalOverrides == input.GlobalOverrides ||
                    this.GlobalOverrides != null &&
                    input.GlobalOverrides != null &&
                    this.GlobalOverrides.SequenceEqual(input.GlobalOverrides)
                ) &&
                (
                    this.Metadata == input.Metadata ||
                    this.Metadata != null &&
                    input.Metadata != null &&
                    this.Metadata.SequenceEqual(input.Metadata)
                ) &&
                (
                    this.CustomerUuid == input.CustomerUuid ||
                    (this.CustomerUuid != null &&
                    this.CustomerUuid.Equals(input.CustomerUuid))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply-and-add wrap around on int overflow instead of
            // throwing when the project has overflow checking turned on.
            unchecked // Overflow is fine, just wrap
            {
                // Starts from 41 and, for each non-null property in declaration order, multiplies
                // the running value by 59 and adds that property's hash. Null properties are
                // skipped entirely. Example: with only Token set and a Token hash of 7, the result
                // is 41 * 59 + 7 = 2426.
                int hashCode = 41;
                if (this.Resources != null)
                    hashCode = hashCode * 59 + this.Resources.GetHashCode();
                if (this.ResourceActions != null)
                    hashCode = hashCode * 59 + this.ResourceActions.GetHashCode();
                if (this.Token != null)
                    hashCode = hashCode * 59 + this.Token.GetHashCode();
                if (this.SupportedTypes != null)
                    hashCode = hashCode * 59 + this.SupportedTypes.GetHashCode();
                if (this.ServerSupportedResourceTypes != null)
                    hashCode = hashCode * 59 + this.ServerSupportedResourceTypes.GetHashCode();
                if (this.BlockRemoveActionResourceTypes != null)
                    hashCode = hashCode * 59 + this.BlockRemoveActionResourceTypes.GetHashCode();
                // SeededResources contributes the value from its own GetHashCode, which combines
                // its category lists in the same 41/59 pattern.
                if (this.SeededResources != null)
                    hashCode = hashCode * 59 + this.SeededResources.GetHashCode();
                if (this.Overrides != null)
                    hashCode = hashCode * 59 + this.Overrides.GetHashCode();
                if (this.Overridesv2 != null)
                    hashCode = hashCode * 59 + this.Overridesv2.GetHashCode();
                if (this.GlobalOverrides != null)
                    hashCode = hashCode * 59 + this.GlobalOverrides.GetHashCode();
                // Folds the dictionary into one number. Starting at 0, each entry in enumeration
                // order multiplies the total by 31 and adds the key hash XORed with the value
                // hash, using 0 for a null value. Example: one entry with key hash 5 and value
                // hash 3 gives 0 * 31 + (5 ^ 3) = 6. A second entry with key hash 2 and a null
                // value then gives 6 * 31 + (2 ^ 0) = 188.
                if (this.Metadata != null)
                    hashCode = hashCode * 59 + this.Metadata.Aggregate(0, (h, kv) => h * 31 + (kv.Key.GetHashCode() ^ (kv.Value == null ? 0 : kv.Value.GetHashCode())));
                // A set CustomerUuid adds the Guid's hash; a null one is skipped like the other
                // properties.
                if (this.CustomerUuid != null)
                    hashCode = hashCode * 59 + this.CustomerUuid.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No property here carries a length, range or pattern rule, so validation always
            // yields an empty result; yield break keeps this an iterator that produces nothing.
            yield break;
        }
    }
}
