namespace msoneproxy {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class GetMS1CANOUTPara {
        
        private string canField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string can {
            get {
                return this.canField;
            }
            set {
                this.canField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class GetMS1APVersionINPara {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class GetMS1APVersionOUTPara {
        
        private string versionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ChangeLockStateINPara {
        
        private LockStates lockStateField;
        
        private bool lockStateFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LockStates LockState {
            get {
                return this.lockStateField;
            }
            set {
                this.lockStateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockStateSpecified {
            get {
                return this.lockStateFieldSpecified;
            }
            set {
                this.lockStateFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ChangeLockStateOUTPara {
        
        private bool statusField;
        
        private bool statusFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ChangeConnectionTimeoutINPara {
        
        private ulong connectionTimeoutField;
        
        private bool connectionTimeoutFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong ConnectionTimeout {
            get {
                return this.connectionTimeoutField;
            }
            set {
                this.connectionTimeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConnectionTimeoutSpecified {
            get {
                return this.connectionTimeoutFieldSpecified;
            }
            set {
                this.connectionTimeoutFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ChangeConnectionTimeoutOUTPara {
        
        private bool statusField;
        
        private bool statusFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ListenForEventsINPara {
        
        private string cultureCodeField;
        
        private EVENT_TYPE_LIST eVENT_TYPE_LISTField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CultureCode {
            get {
                return this.cultureCodeField;
            }
            set {
                this.cultureCodeField = value;
            }
        }
        
        public EVENT_TYPE_LIST EVENT_TYPE_LIST {
            get {
                return this.eVENT_TYPE_LISTField;
            }
            set {
                this.eVENT_TYPE_LISTField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ListenForEventsOUTPara {
        
        private bool statusField;
        
        private bool statusFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class EVENT_TYPE_LIST {
        
        private ValidEventType[] eVENT_TYPEField;
        
        [System.Xml.Serialization.XmlElementAttribute("EVENT_TYPE", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ValidEventType[] EVENT_TYPE {
            get {
                return this.eVENT_TYPEField;
            }
            set {
                this.eVENT_TYPEField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class AsynchMsg {
        
        private AsynchMsgMailrunStatus mailrunStatusField;
        
        private bool mailrunStatusFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public AsynchMsgMailrunStatus mailrunStatus {
            get {
                return this.mailrunStatusField;
            }
            set {
                this.mailrunStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool mailrunStatusSpecified {
            get {
                return this.mailrunStatusFieldSpecified;
            }
            set {
                this.mailrunStatusFieldSpecified = value;
            }
        }
    }
}
namespace msoneproxy {
    using System;
    
    
    public class FundsManager {
        
        private string _mMachineId;
        
        public string MachineId {
            get {
                return _mMachineId;
            }
            set {
                _mMachineId = value;
            }
        }
        
        private FundsManager() {
        }
        
        public FundsManager(string machineId) {
            this._mMachineId = machineId;
        }
        
        public setPbpTransactionInProgessStateOUTPara setPbpTransactionInProgessState(setPbpTransactionInProgessStateINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setPbpTransactionInProgessStateINPara, setPbpTransactionInProgessStateOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public updatePbpTransactionProgressBarOUTPara updatePbpTransactionProgressBar(updatePbpTransactionProgressBarINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<updatePbpTransactionProgressBarINPara, updatePbpTransactionProgressBarOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public sendTransactionUploadReqOUTPara sendTransactionUploadReq(sendTransactionUploadReqINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<sendTransactionUploadReqINPara, sendTransactionUploadReqOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterInfo_psdInfoZalberioSerialNumFieldOUTPara getMeterInfo_psdInfoZalberioSerialNumField(getMeterInfo_psdInfoZalberioSerialNumFieldINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterInfo_psdInfoZalberioSerialNumFieldINPara, getMeterInfo_psdInfoZalberioSerialNumFieldOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterInfo_controlSumFieldOUTPara getMeterInfo_controlSumField(getMeterInfo_controlSumFieldINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterInfo_controlSumFieldINPara, getMeterInfo_controlSumFieldOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterInfo_controlSumFieldRawOUTPara getMeterInfo_controlSumFieldRaw(getMeterInfo_controlSumFieldRawINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterInfo_controlSumFieldRawINPara, getMeterInfo_controlSumFieldRawOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterFunds_FundsUsedOUTPara getMeterFunds_FundsUsed(getMeterFunds_FundsUsedINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterFunds_FundsUsedINPara, getMeterFunds_FundsUsedOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterFunds_FundsUsedRawOUTPara getMeterFunds_FundsUsedRaw(getMeterFunds_FundsUsedRawINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterFunds_FundsUsedRawINPara, getMeterFunds_FundsUsedRawOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterFunds_FundsAvailableOUTPara getMeterFunds_FundsAvailable(getMeterFunds_FundsAvailableINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterFunds_FundsAvailableINPara, getMeterFunds_FundsAvailableOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterFunds_FundsAvailableRawOUTPara getMeterFunds_FundsAvailableRaw(getMeterFunds_FundsAvailableRawINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterFunds_FundsAvailableRawINPara, getMeterFunds_FundsAvailableRawOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
    }
}
namespace msoneproxy {
    using System;
    
    
    public class JobManager {
        
        private string _mMachineId;
        
        public string MachineId {
            get {
                return _mMachineId;
            }
            set {
                _mMachineId = value;
            }
        }
        
        private JobManager() {
        }
        
        public JobManager(string machineId) {
            this._mMachineId = machineId;
        }
        
        public setWeightOUTPara setWeight(setWeightINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setWeightINPara, setWeightOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getWeightOUTPara getWeight(getWeightINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getWeightINPara, getWeightOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public setSelectedJobOUTPara setSelectedJob(setSelectedJobINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setSelectedJobINPara, setSelectedJobOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public setDefaultJobOUTPara setDefaultJob(setDefaultJobINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setDefaultJobINPara, setDefaultJobOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getJobNameListOUTPara getJobNameList(getJobNameListINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getJobNameListINPara, getJobNameListOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getJobPostageOUTPara getJobPostage(getJobPostageINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getJobPostageINPara, getJobPostageOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public cmdActionOUTPara cmdAction(cmdActionINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<cmdActionINPara, cmdActionOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public setPieceCountOUTPara setPieceCount(setPieceCountINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setPieceCountINPara, setPieceCountOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public setEnvStartPieceCountOUTPara setEnvStartPieceCount(setEnvStartPieceCountINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setEnvStartPieceCountINPara, setEnvStartPieceCountOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public setTapeStartPieceCountOUTPara setTapeStartPieceCount(setTapeStartPieceCountINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setTapeStartPieceCountINPara, setTapeStartPieceCountOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public setDefaultViewOUTPara setDefaultView(setDefaultViewINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<setDefaultViewINPara, setDefaultViewOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public postageEntryDoneOUTPara postageEntryDone(postageEntryDoneINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<postageEntryDoneINPara, postageEntryDoneOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getLocalizedHighValueWarningOUTPara getLocalizedHighValueWarning(getLocalizedHighValueWarningINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getLocalizedHighValueWarningINPara, getLocalizedHighValueWarningOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public resetBatchCounterOUTPara resetBatchCounter(resetBatchCounterINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<resetBatchCounterINPara, resetBatchCounterOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getMeterCounterOUTPara getMeterCounter(getMeterCounterINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getMeterCounterINPara, getMeterCounterOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public isActionCompleteOUTPara isActionComplete(isActionCompleteINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<isActionCompleteINPara, isActionCompleteOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
        
        public getCurrentJobInformationOUTPara getCurrentJobInformation(getCurrentJobInformationINPara InputParameter) {
            try {
                string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
                string className = GetType().Name;
                ProxyCategoryService serviceProcessor = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
                return serviceProcessor.CategoryRequestWrapper<getCurrentJobInformationINPara, getCurrentJobInformationOUTPara>(ref InputParameter, className, methodName);
            } catch (System.Exception e) {
                throw e;
            }
        }
    }
}
namespace msoneproxy {
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class enableMS1PassthroughINPara {
        
        private bool _enableOrDisableFlag;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool enableOrDisableFlag {
            get {
                return this._enableOrDisableFlag;
            }
            set {
                this._enableOrDisableFlag = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class enableMS1PassthroughOUTPara {
        
        private bool _status;
        
        private string _scErrorCode;
        
        private string _errMsg;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool status {
            get {
                return this._status;
            }
            set {
                this._status = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string scErrorCode {
            get {
                return this._scErrorCode;
            }
            set {
                this._scErrorCode = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errMsg {
            get {
                return this._errMsg;
            }
            set {
                this._errMsg = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class sendMS1PassthroughMsgINPara {
        
        private string _passthroughMsgReq;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string passthroughMsgReq {
            get {
                return this._passthroughMsgReq;
            }
            set {
                this._passthroughMsgReq = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class sendMS1PassthroughMsgOUTPara {
        
        private string _passthroughMsgRes;
        
        private bool _status;
        
        private string _errMsg;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string passthroughMsgRes {
            get {
                return this._passthroughMsgRes;
            }
            set {
                this._passthroughMsgRes = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool status {
            get {
                return this._status;
            }
            set {
                this._status = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errMsg {
            get {
                return this._errMsg;
            }
            set {
                this._errMsg = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getCurrentMS1ModeINPara {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getCurrentMS1ModeOUTPara {
        
        private string _currentSCMode;
        
        private bool _status;
        
        private string _errMsg;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string currentSCMode {
            get {
                return this._currentSCMode;
            }
            set {
                this._currentSCMode = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool status {
            get {
                return this._status;
            }
            set {
                this._status = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errMsg {
            get {
                return this._errMsg;
            }
            set {
                this._errMsg = value;
            }
        }
    }
}
namespace msoneproxy {
    using System.Collections;
    using System.Xml.Serialization;
    
    [System.SerializableAttribute()]
    public class Device {
        
        private string _machineIndex;
        
        private string _machineId;
        
        private string _password;
        
        private string _hostEntry;
        
        private string _ipAddress;
        
        private string _port;
        
        private string _timeout;
        
        private string _asyncport;
        
        private string _isIPV6;
        
        private string _defaultDevice;
        
        public Device() {
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string machineIndex {
            get {
                return this._machineIndex;
            }
            set {
                this._machineIndex = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string machineId {
            get {
                return this._machineId;
            }
            set {
                this._machineId = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password {
            get {
                return this._password;
            }
            set {
                this._password = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string hostEntry {
            get {
                return this._hostEntry;
            }
            set {
                this._hostEntry = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ipAddress {
            get {
                return this._ipAddress;
            }
            set {
                this._ipAddress = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string port {
            get {
                return this._port;
            }
            set {
                this._port = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string timeout {
            get {
                return this._timeout;
            }
            set {
                this._timeout = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asyncport {
            get {
                return this._asyncport;
            }
            set {
                this._asyncport = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string isIPV6 {
            get {
                return this._isIPV6;
            }
            set {
                this._isIPV6 = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string defaultDevice {
            get {
                return this._defaultDevice;
            }
            set {
                this._defaultDevice = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlRootAttribute("configuration", Namespace="", IsNullable=false)]
    public class Configuration {
        
        private ArrayList _mDevices = new ArrayList();
        
        public Configuration() {
        }
        
        [System.Xml.Serialization.XmlArrayAttribute("devices")]
        [System.Xml.Serialization.XmlArrayItemAttribute("device", typeof(Device))]
        public ArrayList Devices {
            get {
                return this._mDevices;
            }
            set {
                this._mDevices = value;
            }
        }
    }
}
