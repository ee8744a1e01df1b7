using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    /// <summary>
    /// SyncML Exec command: serializes as &lt;Exec&gt;&lt;CmdID/&gt;&lt;Item/&gt;&lt;/Exec&gt;.
    /// </summary>
    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Exec
    {
        private string cmdIDField;

        private ExecItem itemField;

        /// <remarks/>
        public string CmdID
        {
            get => cmdIDField;
            set => cmdIDField = value;
        }

        /// <remarks/>
        public ExecItem Item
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
    public class ExecItemTarget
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
