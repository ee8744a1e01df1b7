namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.WifiXsd
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/OneX/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.microsoft.com/networking/OneX/v1", IsNullable = false)]
    public partial class OneX
    {

        private bool cacheUserDataField;

        private bool cacheUserDataFieldSpecified;

        private OneXHeldPeriod heldPeriodField;

        private bool heldPeriodFieldSpecified;

        private OneXAuthPeriod authPeriodField;

        private bool authPeriodFieldSpecified;

        private OneXStartPeriod startPeriodField;

        private bool startPeriodFieldSpecified;

        private OneXMaxStart maxStartField;

        private bool maxStartFieldSpecified;

        private OneXMaxAuthFailures maxAuthFailuresField;

        private bool maxAuthFailuresFieldSpecified;

        private OneXSupplicantMode supplicantModeField;

        private bool supplicantModeFieldSpecified;

        private OneXAuthMode authModeField;

        private bool authModeFieldSpecified;

        private OneXSingleSignOn singleSignOnField;

        private OneXEAPConfig eAPConfigField;

        private System.Xml.XmlElement[] anyField;

        public bool cacheUserData
        {
            get
            {
                return this.cacheUserDataField;
            }
            set
            {
                this.cacheUserDataField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cacheUserDataSpecified
        {
            get
            {
                return this.cacheUserDataFieldSpecified;
            }
            set
            {
                this.cacheUserDataFieldSpecified = value;
            }
        }

        public OneXHeldPeriod heldPeriod
        {
            get
            {
                return this.heldPeriodField;
            }
            set
            {
                this.heldPeriodField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool heldPeriodSpecified
        {
            get
            {
                return this.heldPeriodFieldSpecified;
            }
            set
            {
                this.heldPeriodFieldSpecified = value;
            }
        }

        public OneXAuthPeriod authPeriod
        {
            get
            {
                return this.authPeriodField;
            }
            set
            {
                this.authPeriodField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool authPeriodSpecified
        {
            get
            {
                return this.authPeriodFieldSpecified;
            }
            set
            {
                this.authPeriodFieldSpecified = value;
            }
        }

        public OneXStartPeriod startPeriod
        {
            get
            {
                return this.startPeriodField;
            }
            set
            {
                this.startPeriodField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool startPeriodSpecified
        {
            get
            {
                return this.startPeriodFieldSpecified;
            }
            set
            {
                this.startPeriodFieldSpecified = value;
            }
        }

        public OneXMaxStart maxStart
        {
            get
            {
                return this.maxStartField;
            }
            set
            {
                this.maxStartField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxStartSpecified
        {
            get
            {
                return this.maxStartFieldSpecified;
            }
            set
            {
                this.maxStartFieldSpecified = value;
            }
        }

        public OneXMaxAuthFailures maxAuthFailures
        {
            get
            {
                return this.maxAuthFailuresField;
            }
            set
            {
                this.maxAuthFailuresField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxAuthFailuresSpecified
        {
            get
            {
                return this.maxAuthFailuresFieldSpecified;
            }
            set
            {
                this.maxAuthFailuresFieldSpecified = value;
            }
        }

        public OneXSupplicantMode supplicantMode
        {
            get
            {
                return this.supplicantModeField;
            }
            set
            {
                this.supplicantModeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supplicantModeSpecified
        {
            get
            {
                return this.supplicantModeFieldSpecified;
            }
            set
            {
                this.supplicantModeFieldSpecified = value;
            }
        }

        public OneXAuthMode authMode
        {
            get
            {
                return this.authModeField;
            }
            set
            {
                this.authModeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool authModeSpecified
        {
            get
            {
                return this.authModeFieldSpecified;
            }
            set
            {
                this.authModeFieldSpecified = value;
            }
        }

        public OneXSingleSignOn singleSignOn
        {
            get
            {
                return this.singleSignOnField;
            }
            set
            {
                this.singleSignOnField = value;
            }
        }

        public OneXEAPConfig EAPConfig
        {
            get
            {
                return this.eAPConfigField;
            }
            set
            {
                this.eAPConfigField = value;
            }
        }

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }
    }
}
