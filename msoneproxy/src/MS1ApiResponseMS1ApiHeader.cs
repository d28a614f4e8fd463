using System;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class MS1ApiResponseMS1ApiHeader
    {

        private MS1ApiResponseMS1ApiHeaderTransactionDetails transactionDetailsField;


        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiResponseMS1ApiHeaderTransactionDetails TransactionDetails
        {
            get
            {
                return this.transactionDetailsField;
            }
            set
            {
                this.transactionDetailsField = value;
            }
        }

    }
}
