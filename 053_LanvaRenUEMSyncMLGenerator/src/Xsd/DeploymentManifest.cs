using System;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    /// <summary>
    /// Deployment manifest read by the deployment agent:
    /// &lt;DeploymentManifest&gt; with Identity, ContentManifest, Properties/Property,
    /// Requirements/Requirement, Deploy/Method (Key elements or a Condition) and
    /// Dependencies/Dependency, in that order. Scalar values are attributes.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    [XmlRoot(Namespace = DeploymentManifest.Namespace, IsNullable = false)]
    public class DeploymentManifest
    {
        public const string Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1";

        public DeploymentManifestIdentity Identity { get; set; }

        [XmlElement("ContentManifest")]
        public ContentManifestIdentity ContentManifestIdentity { get; set; }

        [XmlArrayItem("Property", IsNullable = false)]
        public DeploymentManifestProperty[] Properties { get; set; }

        [XmlArrayItem("Requirement", IsNullable = false)]
        public string[] Requirements { get; set; }

        [XmlArrayItem("Method", IsNullable = false)]
        public DeploymentManifestMethod[] Deploy { get; set; }

        [XmlArrayItem("Dependency", IsNullable = false)]
        public DeploymentManifestDependency[] Dependencies { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    public class DeploymentManifestIdentity
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public byte Revision { get; set; }

        [XmlAttribute]
        public string Architecture { get; set; }

        [XmlAttribute]
        public string DeploymentVersionUuid { get; set; }

        /// <summary>
        /// A <see cref="DeploymentManifestIdentityResourceType"/> name; left out when null.
        /// </summary>
        [XmlAttribute]
        public string ResourceType { get; set; }

        [XmlAttribute]
        public string ArticleID { get; set; }

        [XmlAttribute]
        public string ExternalID { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    public enum DeploymentManifestIdentityResourceType
    {
        Application,
        TargetedSystemUpdate
    }

    /// <summary>
    /// A named query the agent evaluates; conditions and requirements refer to it by Id. A string
    /// Item is a literal value (written as Value).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    public class DeploymentManifestProperty
    {
        [XmlElement("DirectoryQuery", typeof(DirectoryQuery))]
        [XmlElement("GetDiskFreeSpaceEx", typeof(GetDiskFreeSpaceEx))]
        [XmlElement("MSIQuery", typeof(MSIQuery))]
        [XmlElement("PatchQuery", typeof(PatchQuery))]
        [XmlElement("RegistryQuery", typeof(RegistryQuery))]
        [XmlElement("Value", typeof(string))]
        public object Item { get; set; }

        [XmlAttribute]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = DeploymentManifest.Namespace)]
    public class MSIQuery
    {
        [XmlAttribute]
        public string ProductCode { get; set; }

        [XmlAttribute]
        public string UpgradeCode { get; set; }

        [XmlAttribute]
        public string MinVersion { get; set; }

        [XmlAttribute]
        public string MaxVersion { get; set; }

        [XmlAttribute]
        public string CheckEquals { get; set; }
    }

    /// <summary>
    /// A registry key or value, optionally with a directory (and file) the value points at.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = DeploymentManifest.Namespace)]
    public class RegistryQuery
    {
        [XmlElement("DirectoryQuery")]
        public DirectoryQuery Item { get; set; }

        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string SubKey { get; set; }

        [XmlAttribute]
        public string ValueName { get; set; }

        [XmlAttribute]
        public string ValueType { get; set; }

        [XmlAttribute]
        public bool Win64 { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = DeploymentManifest.Namespace)]
    public class DirectoryQuery
    {
        [XmlElement("FileQuery")]
        public FileQuery Item { get; set; }

        [XmlAttribute]
        public string Path { get; set; }

        /// <summary>
        /// "0" searches the directory itself only.
        /// </summary>
        [XmlAttribute]
        public string Depth { get; set; }

        [XmlAttribute]
        public bool Win64 { get; set; }
    }

    /// <summary>
    /// File bounds; a date is written only when its *Specified flag is set.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = DeploymentManifest.Namespace)]
    public class FileQuery
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public DateTime MinDate { get; set; }

        [XmlIgnore]
        public bool MinDateSpecified { get; set; }

        [XmlAttribute]
        public DateTime MaxDate { get; set; }

        [XmlIgnore]
        public bool MaxDateSpecified { get; set; }

        [XmlAttribute]
        public string MinSize { get; set; }

        [XmlAttribute]
        public string MaxSize { get; set; }

        [XmlAttribute]
        public string MinVersion { get; set; }

        [XmlAttribute]
        public string MaxVersion { get; set; }

        [XmlAttribute]
        public string CheckEquals { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = DeploymentManifest.Namespace)]
    public class GetDiskFreeSpaceEx
    {
        [XmlAttribute]
        public string VolumePropertyId { get; set; }
    }

    /// <summary>
    /// Checks that an update (by article and external id) is installed at MinVersion or later.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = DeploymentManifest.Namespace)]
    public class PatchQuery
    {
        [XmlAttribute]
        public string ArticleID { get; set; }

        [XmlAttribute]
        public string MinVersion { get; set; }

        [XmlAttribute]
        public string ExternalID { get; set; }
    }

    /// <summary>
    /// One deploy step: its keys (EXEC) or its Condition (CONDITION).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    public class DeploymentManifestMethod
    {
        [XmlElement("Key")]
        public DeploymentManifestMethodKey[] Key { get; set; }

        public string Condition { get; set; }

        [XmlAttribute]
        public DeploymentManifestMethodID Id { get; set; }

        [XmlAttribute]
        public string Type { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    public enum DeploymentManifestMethodID
    {
        install,
        uninstall,
        detect
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    public class DeploymentManifestMethodKey
    {
        public DeploymentManifestMethodKey()
        {
        }

        public DeploymentManifestMethodKey(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = DeploymentManifest.Namespace)]
    public class DeploymentManifestDependency
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string DeploymentManifestId { get; set; }

        [XmlAttribute]
        public bool AutoInstall { get; set; }

        [XmlAttribute]
        public bool Fatal { get; set; }
    }
}
