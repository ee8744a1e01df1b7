using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using LanvaRen.UEM.Extensions.Json;
using SystemTextJsonSerialization = System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Service contract class that represents the UserData sample data.
    /// </summary>
    [Serializable]
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Entity class")]
    public class UserDataSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Gets or sets the flag indicating whether to enable foldersync.
        /// </summary>
        [SystemTextJsonSerialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsFolderSync
        {
            // Null means not reported. It appends nothing to the hash text, unlike true or false.
            get; set;
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override SampleTypes SampleType => SampleTypes.UserDataSample;

        /// <summary>
        /// The hash text is the sample type followed by "True", "False" or nothing.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            stringBuilder.Append(IsFolderSync);

            return stringBuilder.ToString();
        }
    }
}
