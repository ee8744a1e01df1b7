using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Response schema for action.
    /// </summary>
    [JsonConverter(typeof(ActionResponseV2ModelItemJsonConverter))]
    [DataContract(Name = "ActionResponseV2ModelItem")]
    public class ActionResponseV2ModelItem : AbstractOpenAPISchema, IEquatable<ActionResponseV2ModelItem>, IValidatableObject
    {

        private Object _actualInstance;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionResponseV2ModelItem" /> class
        /// with the <see cref="AdminActionResponseV2Model" /> class
        /// </summary>
        /// <param name="actualInstance">An instance of AdminActionResponseV2Model.</param>

        public ActionResponseV2ModelItem(AdminActionResponseV2Model actualInstance)
        {
            IsNullable = false;
            SchemaType= "oneOf";

            if (actualInstance == null)
            {
                throw new ArgumentException("Invalid instance found. Must not be null.");
            }

            ActualInstance = actualInstance;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionResponseV2ModelItem" /> class
        /// with the <see cref="ResourceActionResponseV2Model" /> class
        /// </summary>
        /// <param name="actualInstance">An instance of ResourceActionResponseV2Model.</param>

        public ActionResponseV2ModelItem(ResourceActionResponseV2Model actualInstance)
        {
            IsNullable = false;
            SchemaType= "oneOf";

            if (actualInstance == null)
            {
                throw new ArgumentException("Invalid instance found. Must not be null.");
            }

            ActualInstance = actualInstance;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionResponseV2ModelItem" /> class
        /// with the <see cref="ResourceDeploymentPolicyActionResponseV2Model" /> class
        /// </summary>
        /// <param name="actualInstance">An instance of ResourceDeploymentPolicyActionResponseV2Model.</param>

        public ActionResponseV2ModelItem(ResourceDeploymentPolicyActionResponseV2Model actualInstance)
        {
            IsNullable = false;
            SchemaType= "oneOf";

            if (actualInstance == null)
            {
                throw new ArgumentException("Invalid instance found. Must not be null.");
            }

            ActualInstance = actualInstance;
        }

        /// <summary>
        /// Gets or Sets ActualInstance
        /// </summary>
        public override Object ActualInstance
        {
            get
            {
                return _actualInstance;
            }
            set
            {
                if (value.GetType() == typeof(AdminActionResponseV2Model))
                {
                    this._actualInstance = value;
                }
                else
                if (value.GetType() == typeof(ResourceActionResponseV2Model))
                {
                    this._actualInstance = value;
                }
                else
                if (value.GetType() == typeof(ResourceDeploymentPolicyActionResponseV2Model))
                {
                    this._actualInstance = value;
                }
                else
                {
                    throw new ArgumentException("Invalid instance found. Must be the following types: AdminActionResponseV2Model, ResourceActionResponseV2Model, ResourceDeploymentPolicyActionResponseV2Model");
                }
            }
        }

       /// <summary>
       /// Get the actual instance of `AdminActionResponseV2Model`. If the actual instance is not `AdminActionResponseV2Model`,
       /// the InvalidClassException will be thrown
       /// </summary>
       /// <returns>An instance of AdminActionResponseV2Model</returns>
       public AdminActionResponseV2Model GetAdminActionResponseV2Model()
       {
           return (AdminActionResponseV2Model)this.ActualInstance;
       }

       /// <summary>
       /// Get the actual instance of `ResourceActionResponseV2Model`. If the actual instance is not `ResourceActionResponseV2Model`,
       /// the InvalidClassException will be thrown
       /// </summary>
       /// <returns>An instance of ResourceActionResponseV2Model</returns>
       public ResourceActionResponseV2Model GetResourceActionResponseV2Model()
       {
           return (ResourceActionResponseV2Model)this.ActualInstance;
       }

       /// <summary>
       /// Get the actual instance of `ResourceDeploymentPolicyActionResponseV2Model`. If the actual instance is not `ResourceDeploymentPolicyActionResponseV2Model`,
       /// the InvalidClassException will be thrown
       /// </summary>
       /// <returns>An instance of ResourceDeploymentPolicyActionResponseV2Model</returns>
       public ResourceDeploymentPolicyActionResponseV2Model GetResourceDeploymentPolicyActionResponseV2Model()
       {
           return (ResourceDeploymentPolicyActionResponseV2Model)this.ActualInstance;
       }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ActionResponseV2ModelItem {\n");
            sb.Append("  ActualInstance: ").Append(ActualInstance).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this.ActualInstance, AbstractOpenAPISchema.SerializerSettings);
        }

        /// <summary>
        /// Create an instance of ActionResponseV2ModelItem from a JSON string
        /// </summary>
        /// <param name="jsonString">JSON string</param>
        /// <returns>An instance of ActionResponseV2ModelItem</returns>
        public static ActionResponseV2ModelItem FromJson(string jsonString)
        {
            ActionResponseV2ModelItem newActionResponseV2ModelItem = null;

            if (jsonString == null)
            {
                return newActionResponseV2ModelItem;
            }

            string jsonType = JObject.Parse(jsonString)["action_category"].ToString();
            switch(jsonType)
            {
                case "ADMIN_ACTION":
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<AdminActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                    return newActionResponseV2ModelItem;

                case "AdminActionResponseV2Model":
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<AdminActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                    return newActionResponseV2ModelItem;

                case "RESOURCE_ACTION":
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                    return newActionResponseV2ModelItem;

                case "RESOURCE_DEPLOYMENT_POLICY_ACTION":
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceDeploymentPolicyActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                    return newActionResponseV2ModelItem;

                case "ResourceActionResponseV2Model":
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                    return newActionResponseV2ModelItem;

                case "ResourceDeploymentPolicyActionResponseV2Model":
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceDeploymentPolicyActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                    return newActionResponseV2ModelItem;

                default:
                    break;
            }

            int match = 0;
            List<string> matchedTypes = new List<string>();

            // deserialize into AdminActionResponseV2Model
            try
            {
                // check if the actual instance has additional properties
                if (typeof(AdminActionResponseV2Model).GetProperty("AdditionalProperties") == null)
                {
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<AdminActionResponseV2Model>(jsonString, AbstractOpenAPISchema.SerializerSettings));
                }
                else
                {
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<AdminActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                }
                matchedTypes.Add("AdminActionResponseV2Model");
                match++;
            }
            catch (Exception)
            {
            }

            // deserialize into ResourceActionResponseV2Model
            try
            {
                // check if the actual instance has additional properties
                if (typeof(ResourceActionResponseV2Model).GetProperty("AdditionalProperties") == null)
                {
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceActionResponseV2Model>(jsonString, AbstractOpenAPISchema.SerializerSettings));
                }
                else
                {
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                }
                matchedTypes.Add("ResourceActionResponseV2Model");
                match++;
            }
            catch (Exception)
            {
            }

            // deserialize into ResourceDeploymentPolicyActionResponseV2Model
            try
            {
                // check if the actual instance has additional properties
                if (typeof(ResourceDeploymentPolicyActionResponseV2Model).GetProperty("AdditionalProperties") == null)
                {
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceDeploymentPolicyActionResponseV2Model>(jsonString, AbstractOpenAPISchema.SerializerSettings));
                }
                else
                {
                    newActionResponseV2ModelItem = new ActionResponseV2ModelItem(JsonConvert.DeserializeObject<ResourceDeploymentPolicyActionResponseV2Model>(jsonString, AbstractOpenAPISchema.AdditionalPropertiesSerializerSettings));
                }
                matchedTypes.Add("ResourceDeploymentPolicyActionResponseV2Model");
                match++;
            }
            catch (Exception)
            {
            }

            if (match == 0)
            {
                throw new InvalidDataException("The JSON string `" + jsonString + "` cannot be deserialized into any schema defined.");
            }
            else if (match > 1)
            {
                throw new InvalidDataException("The JSON string `" + jsonString + "` incorrectly matches more than one schema (should be exactly one match): " + string.Join(", ", matchedTypes));
            }

            // deserialization is considered successful at this point if no exception has been thrown.
            return newActionResponseV2ModelItem;
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as ActionResponseV2ModelItem);
        }

        /// <summary>
        /// Returns true if ActionResponseV2ModelItem instances are equal
        /// </summary>
        /// <param name="input">Instance of ActionResponseV2ModelItem to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ActionResponseV2ModelItem input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.ActualInstance == input.ActualInstance ||
                    (this.ActualInstance != null &&
                    this.ActualInstance.Equals(input.ActualInstance))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hashCode = 41;
                // Suitable nullity checks etc, of course :)
                if (this.ActualInstance != null)
                    hashCode = (hashCode * 59) + this.ActualInstance.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }

    /// <summary>
    /// Custom JSON converter for ActionResponseV2ModelItem
    /// </summary>
    public class ActionResponseV2ModelItemJsonConverter : JsonConverter
    {
        /// <summary>
        /// To write the JSON string
        /// </summary>
        /// <param name="writer">JSON writer</param>
        /// <param name="value">Object to be converted into a JSON string</param>
        /// <param name="serializer">JSON Serializer</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteRawValue((string)(typeof(ActionResponseV2ModelItem).GetMethod("ToJson").Invoke(value, null)));
        }

        /// <summary>
        /// To convert the JSON string into an object
        /// </summary>
        /// <param name="reader">JSON reader</param>
        /// <param name="objectType">Object type</param>
        /// <param name="existingValue">Existing value of the object</param>
        /// <param name="serializer">JSON Serializer</param>
        /// <returns>The object converted from the JSON string</returns>
        public override object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.Null)
            {
                return ActionResponseV2ModelItem.FromJson(JObject.Load(reader).ToString(Formatting.None));
            }
            return null;
        }

        /// <summary>
        /// Check if the object can be converted
        /// </summary>
        /// <param name="objectType">Object type</param>
        /// <returns>True if the object can be converted</returns>
        public override bool CanConvert(Type objectType)
        {
            return false;
        }
    }

}
