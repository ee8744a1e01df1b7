using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    /// <summary>
    /// SyncML Replace command: serializes as &lt;Replace&gt;&lt;CmdID/&gt;&lt;Item/&gt;&lt;/Replace&gt;.
    /// </summary>
    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Replace
    {
        private string cmdIDField;

        private ReplaceItem itemField;

        /// <remarks/>
        public string CmdID
        {
            get => cmdIDField;
            set => cmdIDField = value;
        }

        /// <remarks/>
        public ReplaceItem Item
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
    public class ReplaceItemTarget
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
