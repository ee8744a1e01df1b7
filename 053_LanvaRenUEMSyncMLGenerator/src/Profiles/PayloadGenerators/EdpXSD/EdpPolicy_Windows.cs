namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.EdpXSD
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFileHashRuleConditionsFileHashConditionFileHash
    {
        private string typeField;

        private string dataField;

        private string sourceFileNameField;

        private uint sourceFileLengthField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type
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

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SourceFileName
        {
            get
            {
                return this.sourceFileNameField;
            }
            set
            {
                this.sourceFileNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint SourceFileLength
        {
            get
            {
                return this.sourceFileLengthField;
            }
            set
            {
                this.sourceFileLengthField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFilePathRule
    {
        private RuleCollectionFilePathRuleConditions conditionsField;

        private string idField;

        private string nameField;

        private string descriptionField;

        private string userOrGroupSidField;

        private string actionField;

        public RuleCollectionFilePathRuleConditions Conditions
        {
            get
            {
                return this.conditionsField;
            }
            set
            {
                this.conditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UserOrGroupSid
        {
            get
            {
                return this.userOrGroupSidField;
            }
            set
            {
                this.userOrGroupSidField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Action
        {
            get
            {
                return this.actionField;
            }
            set
            {
                this.actionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFilePathRuleConditions
    {
        private RuleCollectionFilePathRuleConditionsFilePathCondition filePathConditionField;

        public RuleCollectionFilePathRuleConditionsFilePathCondition FilePathCondition
        {
            get
            {
                return this.filePathConditionField;
            }
            set
            {
                this.filePathConditionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFilePathRuleConditionsFilePathCondition
    {
        private string pathField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFilePublisherRule
    {
        private RuleCollectionFilePublisherRuleConditions conditionsField;

        private string idField;

        private string nameField;

        private string descriptionField;

        private string userOrGroupSidField;

        private string actionField;

        public RuleCollectionFilePublisherRuleConditions Conditions
        {
            get
            {
                return this.conditionsField;
            }
            set
            {
                this.conditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UserOrGroupSid
        {
            get
            {
                return this.userOrGroupSidField;
            }
            set
            {
                this.userOrGroupSidField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Action
        {
            get
            {
                return this.actionField;
            }
            set
            {
                this.actionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFilePublisherRuleConditions
    {
        private RuleCollectionFilePublisherRuleConditionsFilePublisherCondition filePublisherConditionField;

        public RuleCollectionFilePublisherRuleConditionsFilePublisherCondition FilePublisherCondition
        {
            get
            {
                return this.filePublisherConditionField;
            }
            set
            {
                this.filePublisherConditionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFilePublisherRuleConditionsFilePublisherCondition
    {
        private RuleCollectionFilePublisherRuleConditionsFilePublisherConditionBinaryVersionRange binaryVersionRangeField;

        private string publisherNameField;

        private string productNameField;

        private string binaryNameField;

        public RuleCollectionFilePublisherRuleConditionsFilePublisherConditionBinaryVersionRange BinaryVersionRange
        {
            get
            {
                return this.binaryVersionRangeField;
            }
            set
            {
                this.binaryVersionRangeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PublisherName
        {
            get
            {
                return this.publisherNameField;
            }
            set
            {
                this.publisherNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProductName
        {
            get
            {
                return this.productNameField;
            }
            set
            {
                this.productNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BinaryName
        {
            get
            {
                return this.binaryNameField;
            }
            set
            {
                this.binaryNameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RuleCollectionFilePublisherRuleConditionsFilePublisherConditionBinaryVersionRange
    {
        private string lowSectionField;

        private string highSectionField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LowSection
        {
            get
            {
                return this.lowSectionField;
            }
            set
            {
                this.lowSectionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HighSection
        {
            get
            {
                return this.highSectionField;
            }
            set
            {
                this.highSectionField = value;
            }
        }
    }
}
