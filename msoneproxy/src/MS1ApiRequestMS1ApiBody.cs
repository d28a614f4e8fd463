using System;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class MS1ApiRequestMS1ApiBody
    {

        private MS1ApiRequestMS1ApiBodyApiRequest apiRequestField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiRequestMS1ApiBodyApiRequest ApiRequest
        {
            get
            {
                return this.apiRequestField;
            }
            set
            {
                this.apiRequestField = value;
            }
        }


    }
}
