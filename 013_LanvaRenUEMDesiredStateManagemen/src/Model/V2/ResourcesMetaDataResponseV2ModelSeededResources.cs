/*
 * Groups seeded resources by category, holding one list of SeededResourceV2Model for each of nine
 * upper-case keys such as APPS, SCRIPTS and UPDATE_POLICY, and serves as the seeded_resources
 * value of ResourcesMetaDataResponseV2Model. Every member is marked EmitDefaultValue false, so
 * categories left null are omitted from serialized output, and an instance with no lists set
 * serializes with no keys. Equals and GetHashCode cover the nine lists in the same order as the
 * constructor and ToString. The parent's Equals and GetHashCode call into them, so changes here
 * alter how the parent compares and hashes.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// ResourcesMetaDataResponseV2ModelSeededResources
    /// </summary>
    [DataContract(Name = "ResourcesMetaDataResponseV2Model_seeded_resources")]
    public class ResourcesMetaDataResponseV2ModelSeededResources : IEquatable<ResourcesMetaDataResponseV2ModelSeededResources>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesMetaDataResponseV2ModelSeededResources" /> class.
        /// </summary>
        /// <param name="uNKNOWN">UNKNOWN.</param>
        /// <param name="aPPS">APPS.</param>
        /// <param name="wORKFLOWS">WORKFLOWS.</param>
        /// <param name="pROFILES">PROFILES.</param>
        /// <param name="tIMEWINDOW">TIME_WINDOW.</param>
        /// <param name="sCRIPTS">SCRIPTS.</param>
        /// <param name="sENSORS">SENSORS.</param>
        /// <param name="pROVISIONINGPRODUCT">PROVISIONING_PRODUCT.</param>
        /// <param name="uPDATEPOLICY">UPDATE_POLICY.</param>
        public ResourcesMetaDataResponseV2ModelSeededResources(List<SeededResourceV2Model> uNKNOWN = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> aPPS = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> wORKFLOWS = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> pROFILES = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> tIMEWINDOW = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> sCRIPTS = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> sENSORS = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> pROVISIONINGPRODUCT = default(List<SeededResourceV2Model>), List<SeededResourceV2Model> uPDATEPOLICY = default(List<SeededResourceV2Model>))
        {
            // Parameters default to null, and each list is kept by reference. Categories not
            // passed stay null, and edits the caller later makes to a passed list appear here.
            this.UNKNOWN = uNKNOWN;
            this.APPS = aPPS;
            this.WORKFLOWS = wORKFLOWS;
            this.PROFILES = pROFILES;
            // The parameters tIMEWINDOW, pROVISIONINGPRODUCT and uPDATEPOLICY feed TIME_WINDOW,
            // PROVISIONING_PRODUCT and UPDATE_POLICY; the underscore appears only in the property
            // names and JSON keys.
            this.TIME_WINDOW = tIMEWINDOW;
            this.SCRIPTS = sCRIPTS;
            this.SENSORS = sENSORS;
            this.PROVISIONING_PRODUCT = pROVISIONINGPRODUCT;
            this.UPDATE_POLICY = uPDATEPOLICY;
        }

        /// <summary>
        /// Gets or Sets UNKNOWN
        /// </summary>
        [DataMember(Name = "UNKNOWN", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> UNKNOWN { get; set; }

        /// <summary>
        /// Gets or Sets APPS
        /// </summary>
        [DataMember(Name = "APPS", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> APPS { get; set; }

        /// <summary>
        /// Gets or Sets WORKFLOWS
        /// </summary>
        [DataMember(Name = "WORKFLOWS", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> WORKFLOWS { get; set; }

        /// <summary>
        /// Gets or Sets PROFILES
        /// </summary>
        [DataMember(Name = "PROFILES", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> PROFILES { get; set; }

        /// <summary>
        /// Gets or Sets TIME_WINDOW
        /// </summary>
        [DataMember(Name = "TIME_WINDOW", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> TIME_WINDOW { get; set; }

        /// <summary>
        /// Gets or Sets SCRIPTS
        /// </summary>
        [DataMember(Name = "SCRIPTS", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> SCRIPTS { get; set; }

        /// <summary>
        /// Gets or Sets SENSORS
        /// </summary>
        [DataMember(Name = "SENSORS", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> SENSORS { get; set; }

        /// <summary>
        /// Gets or Sets PROVISIONING_PRODUCT
        /// </summary>
        [DataMember(Name = "PROVISIONING_PRODUCT", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> PROVISIONING_PRODUCT { get; set; }

        /// <summary>
        /// Gets or Sets UPDATE_POLICY
        /// </summary>
        [DataMember(Name = "UPDATE_POLICY", EmitDefaultValue = false)]
        public List<SeededResourceV2Model> UPDATE_POLICY { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Each category gets its own labelled line. A list prints through object's ToString as
            // its type name, not its items, and a null category leaves the line empty after the
            // label.
            StringBuilder sb = new StringBuilder();
            sb.Append("class ResourcesMetaDataResponseV2ModelSeededResources {\n");
            sb.Append("  UNKNOWN: ").Append(UNKNOWN).Append("\n");
            sb.Append("  APPS: ").Append(APPS).Append("\n");
            sb.Append("  WORKFLOWS: ").Append(WORKFLOWS).Append("\n");
            sb.Append("  PROFILES: ").Append(PROFILES).Append("\n");
            sb.Append("  TIME_WINDOW: ").Append(TIME_WINDOW).Append("\n");
            sb.Append("  SCRIPTS: ").Append(SCRIPTS).Append("\n");
            sb.Append("  SENSORS: ").Append(SENSORS).Append("\n");
            sb.Append("  PROVISIONING_PRODUCT: ").Append(PROVISIONING_PRODUCT).Append("\n");
            sb.Append("  UPDATE_POLICY: ").Append(UPDATE_POLICY).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Keys come from the DataMember names, which match the property names exactly. Null
            // categories are skipped because every member has EmitDefaultValue false.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast yields null for a null argument or any other type, and the typed
            // overload answers false for null.
            return this.Equals(input as ResourcesMetaDataResponseV2ModelSeededResources);
        }

        /// <summary>
        /// Returns true if ResourcesMetaDataResponseV2ModelSeededResources instances are equal
        /// </summary>
        /// <param name="input">Instance of ResourcesMetaDataResponseV2ModelSeededResources to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ResourcesMetaDataResponseV2ModelSeededResources input)
        {
            // A null argument gives false before any property is read, which keeps the accesses on
            // input below from throwing.
            if (input == null)
                return false;

            // Each category matches if both sides are the same reference or both null, or if both
            // lists are non-null with equal length and pairwise equal items in order.
            // SequenceEqual calls each SeededResourceV2Model's Equals for this. A null category
            // never matches an empty list, and the first differing category stops the chain.
            return 
                (
                    this.UNKNOWN == input.UNKNOWN ||
                    this.UNKNOWN != null &&
                    input.UNKNOWN != null &&
                    this.UNKNOWN.SequenceEqual(input.UNKNOWN)
                ) && 
                (
                    this.APPS == input.APPS ||
                    this.APPS != null &&
                    input.APPS != null &&
                    this.APPS.SequenceEqual(input.APPS)
                ) && 
                (
                    this.WORKFLOWS == input.WORKFLOWS ||
                    this.WORKFLOWS != null &&
                    input.WORKFLOWS != null &&
                    this.WORKFLOWS.SequenceEqual(input.WORKFLOWS)
                ) && 
                (
                    this.PROFILES == input.PROFILES ||
                    this.PROFILES != null &&
                    input.PROFILES != null &&
                    this.PROFILES.SequenceEqual(input.PROFILES)
                ) && 
                (
                    this.TIME_WINDOW == input.TIME_WINDOW ||
                    this.TIME_WINDOW != null &&
                    input.TIME_WINDOW != null &&
                    this.TIME_WINDOW.SequenceEqual(input.TIME_WINDOW)
                ) && 
                (
                    this.SCRIPTS == input.SCRIPTS ||
                    this.SCRIPTS != null &&
                    input.SCRIPTS != null &&
                    this.SCRIPTS.SequenceEqual(input.SCRIPTS)
                ) && 
                (
                    this.SENSORS == input.SENSORS ||
                    this.SENSORS != null &&
                    input.SENSORS != null &&
                    this.SENSORS.SequenceEqual(input.SENSORS)
                ) && 
                (
                    this.PROVISIONING_PRODUCT == input.PROVISIONING_PRODUCT ||
                    this.PROVISIONING_PRODUCT != null &&
                    input.PROVISIONING_PRODUCT != null &&
                    this.PROVISIONING_PRODUCT.SequenceEqual(input.PROVISIONING_PRODUCT)
                ) && 
                (
                    this.UPDATE_POLICY == input.UPDATE_POLICY ||
                    this.UPDATE_POLICY != null &&
                    input.UPDATE_POLICY != null &&
                    this.UPDATE_POLICY.SequenceEqual(input.UPDATE_POLICY)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Wrapping on overflow is kept even when the build enables checked arithmetic, so
            // large list hashes cannot throw here.
            unchecked // Overflow is fine, just wrap
            {
                // Starting at 41, every non-null category is folded in as hash * 59 + list hash,
                // in declaration order. An instance with all nine null hashes to 41, and one with
                // only APPS set gives 41 * 59 + APPS.GetHashCode(), that is 2419 plus that list's
                // hash.
                int hashCode = 41;
                // A null category is skipped rather than added as zero. This changes how many
                // times the earlier terms are multiplied by 59, so the same list placed under a
                // different category usually yields a different result.
                if (this.UNKNOWN != null)
                    hashCode = hashCode * 59 + this.UNKNOWN.GetHashCode();
                if (this.APPS != null)
                    hashCode = hashCode * 59 + this.APPS.GetHashCode();
                if (this.WORKFLOWS != null)
                    hashCode = hashCode * 59 + this.WORKFLOWS.GetHashCode();
                if (this.PROFILES != null)
                    hashCode = hashCode * 59 + this.PROFILES.GetHashCode();
                if (this.TIME_WINDOW != null)
                    hashCode = hashCode * 59 + this.TIME_WINDOW.GetHashCode();
                if (this.SCRIPTS != null)
                    hashCode = hashCode * 59 + this.SCRIPTS.GetHashCode();
                if (this.SENSORS != null)
                    hashCode = hashCode * 59 + this.SENSORS.GetHashCode();
                if (this.PROVISIONING_PRODUCT != null)
                    hashCode = hashCode * 59 + this.PROVISIONING_PRODUCT.GetHashCode();
                if (this.UPDATE_POLICY != null)
                    hashCode = hashCode * 59 + this.UPDATE_POLICY.GetHashCode();
                // The wrapped int returned here is what the parent model folds in for its
                // SeededResources property.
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
            // The method yields nothing, so validation never reports an error for this object,
            // whatever its lists hold or whether they are null.
            yield break;
        }
    }
}
