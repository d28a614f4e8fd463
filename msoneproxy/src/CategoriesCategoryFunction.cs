using System;
using System.Xml;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class CategoriesCategoryFunction
    {

        private System.Xml.XmlElement paramterStringField;

        private string nameField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Xml.XmlElement ParamterString
        {
            get
            {
                return this.paramterStringField;
            }
            set
            {
                this.paramterStringField = value;
            }
        }

        [XmlAttribute()]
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
    }
}
