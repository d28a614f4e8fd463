using System;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class MS1ApiRequestMS1ApiHeader
    {

        private string versionFeild;

        private MS1ApiRequestMS1ApiHeaderSecurity securityField;

        private MS1ApiRequestMS1ApiHeaderTxDetails txDetailsField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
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

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiRequestMS1ApiHeaderSecurity Security
        {
            get
            {
                return this.securityField;
            }
            set
            {
                this.securityField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiRequestMS1ApiHeaderTxDetails TransactionDetails
        {
            get
            {
                return this.txDetailsField;
            }
            set
            {
                this.txDetailsField = value;
            }
        }

    }
}
