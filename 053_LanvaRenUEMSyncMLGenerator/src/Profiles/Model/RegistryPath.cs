/*
 * Data contract wrapping one registry path string, serialized under the name Path.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class RegistryPath
    {
        [DataMember(Name = "Path")]
        public string Path { get; set; }
    }
}
