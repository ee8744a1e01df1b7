using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    public class ExecItem
    {
        private ExecItemTarget targetField;

        private ExecItemMeta metaField;

        private object itemField;

        /// <remarks/>
        public ExecItemTarget Target
        {
            get => targetField;
            set => targetField = value;
        }

        /// <remarks/>
        public ExecItemMeta Meta
        {
            get => metaField;
            set => metaField = value;
        }

        /// <remarks/>
        [XmlElement("Data", typeof(string))]
        [XmlElement("boolData", typeof(bool))]
        [XmlElement("intData", typeof(int))]
        public object Item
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
    public class ExecItemMeta
    {
        private string formatField;

        /// <remarks/>
        [XmlElement(Namespace = "SYNCML-METINF")]
        public string Format
        {
            get => formatField;
            set => formatField = value;
        }
    }
}
