/*
 * Is the root of the request envelope that ProxyService fills and serializes. The MS1ApiRequest
 * element holds an MS1ApiHeader child with the version, credentials and transaction details, and
 * an MS1ApiBody child with the request type and data.
 */
using System;
using System.Xml.Serialization;

namespace msoneproxy
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class MS1ApiRequest
    {
        private MS1ApiRequestMS1ApiBody apiRequestBodyField;
        private MS1ApiRequestMS1ApiHeader apiRequestHeaderField;


        /// <summary>
        /// The element names given here, not the property names, are what appear in the XML, so
        /// renaming these properties leaves the wire format unchanged.
        /// </summary>
        [XmlElement("MS1ApiHeader", typeof(MS1ApiRequestMS1ApiHeader),
                                        Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiRequestMS1ApiHeader MS1ApiRequestMS1ApiHeader
        {
            get
            {
                return this.apiRequestHeaderField;
            }
            set
            {
                this.apiRequestHeaderField = value;
            }
        }

        [XmlElement("MS1ApiBody", typeof(MS1ApiRequestMS1ApiBody),
                    Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MS1ApiRequestMS1ApiBody MS1ApiRequestMS1ApiBody
        {
            get
            {
                return this.apiRequestBodyField;
            }
            set
            {
                this.apiRequestBodyField = value;
            }
        }

    }
}
