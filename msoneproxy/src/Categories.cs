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
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Categories {

        private CategoriesCategory[] _Categories;

        [XmlElement("Category", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CategoriesCategory[] Categorys
        {
            get
            {
                return this._Categories;
            }
            set
            {
                this._Categories = value;
            }
        }
    }
}
