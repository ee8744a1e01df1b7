namespace EvviNo.Hub.SfdAgent.Schemas
{
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    
    
    /// <remarks/>
    [Flags]
    public enum ContentManifestContentTypes {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Application,
        
        /// <remarks/>
        DetectionScript = 4,
        
        /// <remarks/>
        UninstallScript = 8,
        
        /// <remarks/>
        TargetedSystemUpdate = 16,
        
        /// <remarks/>
        All = 29,

        // The script contents the SFD agent's deployment plan downloads first; kept out of the XML schema.
        [XmlIgnore]
        ScriptsContent = DetectionScript | UninstallScript,
    }
}
