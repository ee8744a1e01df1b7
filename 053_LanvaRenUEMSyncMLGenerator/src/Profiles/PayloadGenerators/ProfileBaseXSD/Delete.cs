using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.ProfileBaseXSD
{
    /// <summary>
    /// SyncML Delete command: &lt;Delete&gt;&lt;CmdID/&gt;&lt;Item&gt;&lt;Target&gt;&lt;LocURI/&gt;&lt;/Target&gt;&lt;/Item&gt;&lt;/Delete&gt;.
    /// </summary>
    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Delete
    {
        private string cmdIDField;

        private DeleteItem itemField;

        /// <remarks/>
        public string CmdID
        {
            get => cmdIDField;
            set => cmdIDField = value;
        }

        /// <remarks/>
        public DeleteItem Item
        {
            get => itemField;
            set => itemField = value;
        }
    }

    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    public class DeleteItem
    {
        private DeleteItemTarget targetField;

        /// <remarks/>
        public DeleteItemTarget Target
        {
            get => targetField;
            set => targetField = value;
        }
    }

    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    public class DeleteItemTarget
    {
        private string locURIField;

        /// <remarks/>
        public string LocURI
        {
            get => locURIField;
            set => locURIField = value;
        }
    }
}
