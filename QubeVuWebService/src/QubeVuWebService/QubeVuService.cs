namespace QubeVuWebService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class QubeVuService : System.Web.Services.Protocols.HttpPostClientProtocol {
        
        /// <remarks/>
        public QubeVuService() {
            this.Url = "http://QubeVu/WebServices/QubeVuService";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.HttpMethodAttribute(typeof(System.Web.Services.Protocols.XmlReturnReader), typeof(System.Web.Services.Protocols.HtmlFormParameterWriter))]
        public QVStatus Status() {
            return ((QVStatus)(this.Invoke("Status", (this.Url + "/Status"), new object[0])));
        }
    }
}
