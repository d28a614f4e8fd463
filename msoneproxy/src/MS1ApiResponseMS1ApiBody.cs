using System;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class MS1ApiResponseMS1ApiBody
    {

        private MS1ApiResponseMS1ApiBodyErrorInfo errorInfoField;

        private MS1ApiResponseMS1ApiBodyApiResponse apiResponseField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiResponseMS1ApiBodyErrorInfo ErrorInfo
        {
            get
            {
                return this.errorInfoField;
            }
            set
            {
                this.errorInfoField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiResponseMS1ApiBodyApiResponse ApiResponse
        {
            get
            {
                return this.apiResponseField;
            }
            set
            {
                this.apiResponseField = value;
            }
        }

    }
}
