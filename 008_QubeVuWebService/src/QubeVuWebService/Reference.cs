namespace QubeVuWebService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://postea.com/WebServices/QubeVu")]
    [System.FlagsAttribute()]
    public enum ItemTypeEnum {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("")]
        Item = 1,

        /// <remarks/>
        None = 2,
        
        /// <remarks/>
        Flat = 4,
        
        /// <remarks/>
        Parcel = 8,
        
        /// <remarks/>
        All = 16,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://postea.com/WebServices/QubeVu")]
    [System.FlagsAttribute()]
    public enum BCTypeEnum {
        
        /// <remarks/>
        None = 1,
        
        /// <remarks/>
        EAN13 = 2,
        
        /// <remarks/>
        CODE128 = 4,
        
        /// <remarks/>
        CODE39 = 8,
        
        /// <remarks/>
        CODE93 = 16,
        
        /// <remarks/>
        EAN8 = 32,
        
        /// <remarks/>
        UPCE = 64,
        
        /// <remarks/>
        UPCX = 128,
        
        /// <remarks/>
        INT25 = 256,
        
        /// <remarks/>
        CODABAR = 512,
        
        /// <remarks/>
        PATCHCODE = 1024,
        
        /// <remarks/>
        QRCODE = 2048,
        
        /// <remarks/>
        DATAMATRIX = 4096,
        
        /// <remarks/>
        PDF417 = 8192,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void CaptureCompletedEventHandler(object sender, CaptureCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void CaptureDefinitionListCompletedEventHandler(object sender, CaptureDefinitionListCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void CreateCaptureDefinitionCompletedEventHandler(object sender, CreateCaptureDefinitionCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void DeleteCaptureDefinitionCompletedEventHandler(object sender, DeleteCaptureDefinitionCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void DeviceInfoCompletedEventHandler(object sender, DeviceInfoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void GetCaptureDefinitionCompletedEventHandler(object sender, GetCaptureDefinitionCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void GetSystemTimeCompletedEventHandler(object sender, GetSystemTimeCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void RestartCompletedEventHandler(object sender, RestartCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void SetSystemTimeCompletedEventHandler(object sender, SetSystemTimeCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void SetZeroCompletedEventHandler(object sender, SetZeroCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void SetZeroHeightCompletedEventHandler(object sender, SetZeroHeightCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void StatusCompletedEventHandler(object sender, StatusCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetSystemTimeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal GetSystemTimeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public QVSystemTime Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((QVSystemTime)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SetSystemTimeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal SetSystemTimeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public QVServiceResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((QVServiceResponse)(this.results[0]));
            }
        }
    }
}
