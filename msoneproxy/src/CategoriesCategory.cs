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
    public class CategoriesCategory
    {

        private CategoriesCategoryFunction[] functionField;

        private string nameField;

        private string versionFeild;

        [XmlElement("Function", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CategoriesCategoryFunction[] Function
        {
            get
            {
                return this.functionField;
            }
            set
            {
                this.functionField = value;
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

        [XmlAttribute()]
        public string Version
        {
            get
            {
                return this.versionFeild;
            }
            set
            {
                this.versionFeild = value;
            }
        }
    }
}
