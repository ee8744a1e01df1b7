namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.EdpXSD
{
    using System.Xml.Serialization;

    /// <summary>
    /// AppLocker rule collection: &lt;RuleCollection Type=".." EnforcementMode=".."&gt; holding
    /// FilePathRule and FilePublisherRule elements in the order of Items.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class RuleCollection
    {
        private object[] itemsField;

        private string typeField;

        private string enforcementModeField;

        [System.Xml.Serialization.XmlElementAttribute("FilePathRule", typeof(RuleCollectionFilePathRule))]
        [System.Xml.Serialization.XmlElementAttribute("FilePublisherRule", typeof(RuleCollectionFilePublisherRule))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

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
        public string EnforcementMode
        {
            get
            {
                return this.enforcementModeField;
            }
            set
            {
                this.enforcementModeField = value;
            }
        }
    }
}
