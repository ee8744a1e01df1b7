using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    /// <summary>
    /// SyncML Add command: serializes as &lt;Add&gt;&lt;CmdID/&gt;&lt;Item/&gt;&lt;/Add&gt;.
    /// </summary>
    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Add
    {
        private string cmdIDField;

        private AddItem itemField;

        /// <remarks/>
        public string CmdID
        {
            get => cmdIDField;
            set => cmdIDField = value;
        }

        /// <remarks/>
        public AddItem Item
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
    public class AddItemTarget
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
