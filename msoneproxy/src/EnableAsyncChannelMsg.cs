/*
 * Holds the EnableAsyncChannelMsg XML message for XmlSerializer. Its root element has no namespace
 * and one unqualified Status child, which maps to a single bool that is false until read or set.
 */
using System;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class EnableAsyncChannelMsg
    {

        private bool _Status;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                this._Status = value;
            }
        }

    }
}
