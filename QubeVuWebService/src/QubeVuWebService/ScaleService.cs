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
    public partial class ScaleService : System.Web.Services.Protocols.HttpPostClientProtocol {
        
        private System.Threading.SendOrPostCallback SetCurrentWeightOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCurrentWeightOperationCompleted;
        
        private System.Threading.SendOrPostCallback ZeroScaleOperationCompleted;

        /// <remarks/>
        public ScaleService() {
            this.Url = "http://QubeVu/WebServices/ScaleService";
        }
        
        /// <remarks/>
        public event SetCurrentWeightCompletedEventHandler SetCurrentWeightCompleted;
        
        /// <remarks/>
        public event GetCurrentWeightCompletedEventHandler GetCurrentWeightCompleted;
        
        /// <remarks/>
        public event ZeroScaleCompletedEventHandler ZeroScaleCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.HttpMethodAttribute(typeof(System.Web.Services.Protocols.XmlReturnReader), typeof(System.Web.Services.Protocols.HtmlFormParameterWriter))]
        public QVServiceResponse SetCurrentWeight(string weight, string scaleFactor, string isStable, string weightUnit) {
            return ((QVServiceResponse)(this.Invoke("SetCurrentWeight", (this.Url + "/SetCurrentWeight"), new object[] {
                        weight,
                        scaleFactor,
                        isStable,
                        weightUnit})));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetCurrentWeight(string weight, string scaleFactor, string isStable, string weightUnit, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetCurrentWeight", (this.Url + "/SetCurrentWeight"), new object[] {
                        weight,
                        scaleFactor,
                        isStable,
                        weightUnit}, callback, asyncState);
        }
        
        /// <remarks/>
        public QVServiceResponse EndSetCurrentWeight(System.IAsyncResult asyncResult) {
            return ((QVServiceResponse)(this.EndInvoke(asyncResult)));
        }
        
        /// <remarks/>
        public void SetCurrentWeightAsync(string weight, string scaleFactor, string isStable, string weightUnit) {
            this.SetCurrentWeightAsync(weight, scaleFactor, isStable, weightUnit, null);
        }
        
        /// <remarks/>
        public void SetCurrentWeightAsync(string weight, string scaleFactor, string isStable, string weightUnit, object userState) {
            if ((this.SetCurrentWeightOperationCompleted == null)) {
                this.SetCurrentWeightOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetCurrentWeightOperationCompleted);
            }
            this.InvokeAsync("SetCurrentWeight", (this.Url + "/SetCurrentWeight"), new object[] {
                        weight,
                        scaleFactor,
                        isStable,
                        weightUnit}, this.SetCurrentWeightOperationCompleted, userState);
        }
        
        private void OnSetCurrentWeightOperationCompleted(object arg) {
            if ((this.SetCurrentWeightCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetCurrentWeightCompleted(this, new SetCurrentWeightCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.HttpMethodAttribute(typeof(System.Web.Services.Protocols.XmlReturnReader), typeof(System.Web.Services.Protocols.HtmlFormParameterWriter))]
        public ScaleData GetCurrentWeight() {
            return ((ScaleData)(this.Invoke("GetCurrentWeight", (this.Url + "/GetCurrentWeight"), new object[0])));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCurrentWeight(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCurrentWeight", (this.Url + "/GetCurrentWeight"), new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public ScaleData EndGetCurrentWeight(System.IAsyncResult asyncResult) {
            return ((ScaleData)(this.EndInvoke(asyncResult)));
        }
        
        /// <remarks/>
        public void GetCurrentWeightAsync() {
            this.GetCurrentWeightAsync(null);
        }
        
        /// <remarks/>
        public void GetCurrentWeightAsync(object userState) {
            if ((this.GetCurrentWeightOperationCompleted == null)) {
                this.GetCurrentWeightOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCurrentWeightOperationCompleted);
            }
            this.InvokeAsync("GetCurrentWeight", (this.Url + "/GetCurrentWeight"), new object[0], this.GetCurrentWeightOperationCompleted, userState);
        }
        
        private void OnGetCurrentWeightOperationCompleted(object arg) {
            if ((this.GetCurrentWeightCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCurrentWeightCompleted(this, new GetCurrentWeightCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.HttpMethodAttribute(typeof(System.Web.Services.Protocols.XmlReturnReader), typeof(System.Web.Services.Protocols.HtmlFormParameterWriter))]
        public QVServiceResponse ZeroScale() {
            return ((QVServiceResponse)(this.Invoke("ZeroScale", (this.Url + "/ZeroScale"), new object[0])));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginZeroScale(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ZeroScale", (this.Url + "/ZeroScale"), new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public QVServiceResponse EndZeroScale(System.IAsyncResult asyncResult) {
            return ((QVServiceResponse)(this.EndInvoke(asyncResult)));
        }
        
        /// <remarks/>
        public void ZeroScaleAsync() {
            this.ZeroScaleAsync(null);
        }
        
        /// <remarks/>
        public void ZeroScaleAsync(object userState) {
            if ((this.ZeroScaleOperationCompleted == null)) {
                this.ZeroScaleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnZeroScaleOperationCompleted);
            }
            this.InvokeAsync("ZeroScale", (this.Url + "/ZeroScale"), new object[0], this.ZeroScaleOperationCompleted, userState);
        }
        
        private void OnZeroScaleOperationCompleted(object arg) {
            if ((this.ZeroScaleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ZeroScaleCompleted(this, new ZeroScaleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
