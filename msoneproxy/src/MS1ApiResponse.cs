using System;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class MS1ApiResponse
    {

        private MS1ApiResponseMS1ApiBody _apibody;

        private MS1ApiResponseMS1ApiHeader _apiHeader;

           [XmlElement("MS1ApiHeader", typeof(MS1ApiResponseMS1ApiHeader),
                                            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiResponseMS1ApiHeader ResponseApiHeader
        {
            get
            {
                return this._apiHeader;
            }
            set
            {
                this._apiHeader = value;
            }
        }

          [XmlElement("MS1ApiBody", typeof(MS1ApiResponseMS1ApiBody),
                                 Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiResponseMS1ApiBody ResponseApiBody
        {
            get
            {
                return this._apibody;
            }
            set
            {
                this._apibody = value;
            }
        }

    }
}
