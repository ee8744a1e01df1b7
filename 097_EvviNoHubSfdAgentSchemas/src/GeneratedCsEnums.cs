using System;

namespace EvviNo.Hub.SfdAgent.Schemas
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public enum DeploymentManifestIdentityArchitecture
    {

        /// <remarks/>
        x86,

        /// <remarks/>
        x64
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public enum DeploymentManifestIdentityResourceType
    {

        /// <remarks/>
        Application,

        /// <remarks/>
        TargetedSystemUpdate
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public enum DeploymentManifestMethodID
    {

        /// <remarks/>
        install,

        /// <remarks/>
        uninstall,

        /// <remarks/>
        detect
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.deploymanifest.example/schemas/DeploymentManifest/1")]
    public enum RegistryQueryKey
    {

        /// <remarks/>
        HKCC,

        /// <remarks/>
        HKCR,

        /// <remarks/>
        HKCU,

        /// <remarks/>
        HKLM,

        /// <remarks/>
        HKU
    }
}
