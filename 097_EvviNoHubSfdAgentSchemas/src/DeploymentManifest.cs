using System;
using System.Xml.Serialization;

namespace EvviNo.Hub.SfdAgent.Schemas
{
    /// <remarks>
    /// Deployment manifest as the agent reads it: Identity, ContentManifest, Properties/Property,
    /// Requirements/Requirement, Deploy/Method and Dependencies/Dependency.
    /// </remarks>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    [XmlRoot(Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1", IsNullable = false)]
    public class DeploymentManifest
    {
        public DeploymentManifestIdentity Identity { get; set; }

        public DeploymentManifestContentManifest ContentManifest { get; set; }

        [XmlArrayItem("Property", IsNullable = false)]
        public DeploymentManifestProperty[] Properties { get; set; }

        [XmlArrayItem("Requirement", IsNullable = false)]
        public string[] Requirements { get; set; }

        [XmlArrayItem("Method", IsNullable = false)]
        public DeploymentManifestMethod[] Deploy { get; set; }

        [XmlArrayItem("Dependency", IsNullable = false)]
        public DeploymentManifestDependency[] Dependencies { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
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
        public DeploymentManifestIdentityArchitecture Architecture { get; set; }

        [XmlAttribute]
        public string DeploymentVersionUuid { get; set; }

        [XmlAttribute]
        public DeploymentManifestIdentityResourceType ResourceType { get; set; }

        [XmlIgnore]
        public bool ResourceTypeSpecified { get; set; }

        [XmlAttribute]
        public string ArticleID { get; set; }

        [XmlAttribute]
        public string ExternalID { get; set; }

        // Stored with the app's manifest record (SfdConstants.AppManifests.Publisher).
        [XmlAttribute]
        public string Publisher { get; set; }
    }

    /// <remarks>Points at the content manifest by its Id.</remarks>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class DeploymentManifestContentManifest
    {
        [XmlAttribute]
        public string Id { get; set; }
    }

    /// <remarks>A named query, or a literal Value, that conditions and requirements refer to by Id.</remarks>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class DeploymentManifestProperty
    {
        [XmlElement("DirectoryQuery", typeof(DirectoryQuery))]
        [XmlElement("GetDiskFreeSpaceEx", typeof(GetDiskFreeSpaceEx))]
        [XmlElement("MSIQuery", typeof(MSIQuery))]
        [XmlElement("PatchQuery", typeof(PatchQuery))]
        [XmlElement("RegistryQuery", typeof(RegistryQuery))]
        public object Item { get; set; }

        [XmlElement("Value")]
        public string Text { get; set; }

        [XmlAttribute]
        public string Id { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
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
        public bool CheckEquals { get; set; }

        [XmlIgnore]
        public bool CheckEqualsSpecified { get; set; }
    }

    /// <remarks>A registry key or value; a child DirectoryQuery or FileQuery is evaluated against the value read.</remarks>
    [Serializable]
    [XmlType(Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class RegistryQuery
    {
        [XmlElement("DirectoryQuery", typeof(DirectoryQuery))]
        [XmlElement("FileQuery", typeof(FileQuery))]
        public object Item { get; set; }

        [XmlAttribute]
        public RegistryQueryKey Key { get; set; }

        [XmlAttribute]
        public string SubKey { get; set; }

        [XmlAttribute]
        public string ValueName { get; set; }

        [XmlAttribute]
        public string ValueType { get; set; }

        [XmlAttribute]
        public bool Win64 { get; set; }

        [XmlIgnore]
        public bool Win64Specified { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class DirectoryQuery
    {
        [XmlElement("FileQuery")]
        public FileQuery Item { get; set; }

        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public string Depth { get; set; }

        [XmlAttribute]
        public bool Win64 { get; set; }

        [XmlIgnore]
        public bool Win64Specified { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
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
        public bool CheckEquals { get; set; }

        [XmlIgnore]
        public bool CheckEqualsSpecified { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class GetDiskFreeSpaceEx
    {
        [XmlAttribute]
        public string VolumePropertyId { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class PatchQuery
    {
        [XmlAttribute]
        public string ArticleID { get; set; }

        [XmlAttribute]
        public string MinVersion { get; set; }

        [XmlAttribute]
        public string ExternalID { get; set; }
    }

    /// <remarks>One deploy step: its Key entries, or its Condition rules.</remarks>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class DeploymentManifestMethod
    {
        [XmlElement("Condition", typeof(string))]
        [XmlElement("Key", typeof(DeploymentManifestMethodKey))]
        public object[] Items { get; set; }

        [XmlAttribute]
        public DeploymentManifestMethodID Id { get; set; }

        [XmlAttribute]
        public string Type { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class DeploymentManifestMethodKey
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    /// <remarks>Another deployment this one needs; Condition rules decide whether it applies.</remarks>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public class DeploymentManifestDependency
    {
        [XmlElement("Condition")]
        public string[] Condition { get; set; }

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
