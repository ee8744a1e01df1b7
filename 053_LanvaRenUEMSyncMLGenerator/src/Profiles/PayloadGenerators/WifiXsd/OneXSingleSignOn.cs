using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.WifiXsd
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/OneX/v1")]
    public partial class OneXSingleSignOn
    {
        private OneXSingleSignOnType typeField;

        private OneXSingleSignOnMaxDelay maxDelayField;

        private bool maxDelayFieldSpecified;

        private bool userBasedVirtualLanField;

        private bool userBasedVirtualLanFieldSpecified;

        public OneXSingleSignOnType type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        public OneXSingleSignOnMaxDelay maxDelay
        {
            get
            {
                return this.maxDelayField;
            }
            set
            {
                this.maxDelayField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxDelaySpecified
        {
            get
            {
                return this.maxDelayFieldSpecified;
            }
            set
            {
                this.maxDelayFieldSpecified = value;
            }
        }

        public bool userBasedVirtualLan
        {
            get
            {
                return this.userBasedVirtualLanField;
            }
            set
            {
                this.userBasedVirtualLanField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool userBasedVirtualLanSpecified
        {
            get
            {
                return this.userBasedVirtualLanFieldSpecified;
            }
            set
            {
                this.userBasedVirtualLanFieldSpecified = value;
            }
        }
    }
}
