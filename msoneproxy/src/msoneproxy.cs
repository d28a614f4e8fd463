namespace msoneproxy {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Xml.Schema;
    using System.ComponentModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getTaskByIDINPara {
        
        private uint taskidField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint taskid {
            get {
                return this.taskidField;
            }
            set {
                this.taskidField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getTaskListINPara {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getTaskListOUTPara {
        
        private taskitem[] taskitemlistField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public taskitem[] taskitemlist {
            get {
                return this.taskitemlistField;
            }
            set {
                this.taskitemlistField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getTaskByIDOUTPara {
        
        private string tasknameField;
        
        private uint tasktypeField;
        
        private bool tasktypeFieldSpecified;
        
        private uint taskidField;
        
        private bool taskidFieldSpecified;
        
        private uint occurranceField;
        
        private bool occurranceFieldSpecified;
        
        private uint rescheduleintervalField;
        
        private bool rescheduleintervalFieldSpecified;
        
        private uint reschedulerunitField;
        
        private bool reschedulerunitFieldSpecified;
        
        private string startdateField;
        
        private string starttimeField;
        
        private string insertdateField;
        
        private datepattern datepatternField;
        
        private endpattern endpatternField;
        
        private diskpattern diskpatternField;
        
        private callbackpattern callbackpatternField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string taskname {
            get {
                return this.tasknameField;
            }
            set {
                this.tasknameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint tasktype {
            get {
                return this.tasktypeField;
            }
            set {
                this.tasktypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tasktypeSpecified {
            get {
                return this.tasktypeFieldSpecified;
            }
            set {
                this.tasktypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint taskid {
            get {
                return this.taskidField;
            }
            set {
                this.taskidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool taskidSpecified {
            get {
                return this.taskidFieldSpecified;
            }
            set {
                this.taskidFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint occurrance {
            get {
                return this.occurranceField;
            }
            set {
                this.occurranceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool occurranceSpecified {
            get {
                return this.occurranceFieldSpecified;
            }
            set {
                this.occurranceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint rescheduleinterval {
            get {
                return this.rescheduleintervalField;
            }
            set {
                this.rescheduleintervalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rescheduleintervalSpecified {
            get {
                return this.rescheduleintervalFieldSpecified;
            }
            set {
                this.rescheduleintervalFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint reschedulerunit {
            get {
                return this.reschedulerunitField;
            }
            set {
                this.reschedulerunitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reschedulerunitSpecified {
            get {
                return this.reschedulerunitFieldSpecified;
            }
            set {
                this.reschedulerunitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string startdate {
            get {
                return this.startdateField;
            }
            set {
                this.startdateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string starttime {
            get {
                return this.starttimeField;
            }
            set {
                this.starttimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string insertdate {
            get {
                return this.insertdateField;
            }
            set {
                this.insertdateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public datepattern datepattern {
            get {
                return this.datepatternField;
            }
            set {
                this.datepatternField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public endpattern endpattern {
            get {
                return this.endpatternField;
            }
            set {
                this.endpatternField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public diskpattern diskpattern {
            get {
                return this.diskpatternField;
            }
            set {
                this.diskpatternField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public callbackpattern callbackpattern {
            get {
                return this.callbackpatternField;
            }
            set {
                this.callbackpatternField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class scheduleTaskINPara {
        
        private string tasknameField;
        
        private uint tasktypeField;
        
        private bool tasktypeFieldSpecified;
        
        private uint taskidField;
        
        private bool taskidFieldSpecified;
        
        private uint occurranceField;
        
        private bool occurranceFieldSpecified;
        
        private uint rescheduleintervalField;
        
        private bool rescheduleintervalFieldSpecified;
        
        private uint reschedulerunitField;
        
        private bool reschedulerunitFieldSpecified;
        
        private string startdateField;
        
        private string starttimeField;
        
        private string insertdateField;
        
        private datepattern datepatternField;
        
        private endpattern endpatternField;
        
        private diskpattern diskpatternField;
        
        private callbackpattern callbackpatternField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string taskname {
            get {
                return this.tasknameField;
            }
            set {
                this.tasknameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint tasktype {
            get {
                return this.tasktypeField;
            }
            set {
                this.tasktypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tasktypeSpecified {
            get {
                return this.tasktypeFieldSpecified;
            }
            set {
                this.tasktypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint taskid {
            get {
                return this.taskidField;
            }
            set {
                this.taskidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool taskidSpecified {
            get {
                return this.taskidFieldSpecified;
            }
            set {
                this.taskidFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint occurrance {
            get {
                return this.occurranceField;
            }
            set {
                this.occurranceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool occurranceSpecified {
            get {
                return this.occurranceFieldSpecified;
            }
            set {
                this.occurranceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint rescheduleinterval {
            get {
                return this.rescheduleintervalField;
            }
            set {
                this.rescheduleintervalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rescheduleintervalSpecified {
            get {
                return this.rescheduleintervalFieldSpecified;
            }
            set {
                this.rescheduleintervalFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint reschedulerunit {
            get {
                return this.reschedulerunitField;
            }
            set {
                this.reschedulerunitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reschedulerunitSpecified {
            get {
                return this.reschedulerunitFieldSpecified;
            }
            set {
                this.reschedulerunitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string startdate {
            get {
                return this.startdateField;
            }
            set {
                this.startdateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string starttime {
            get {
                return this.starttimeField;
            }
            set {
                this.starttimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string insertdate {
            get {
                return this.insertdateField;
            }
            set {
                this.insertdateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public datepattern datepattern {
            get {
                return this.datepatternField;
            }
            set {
                this.datepatternField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public endpattern endpattern {
            get {
                return this.endpatternField;
            }
            set {
                this.endpatternField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public diskpattern diskpattern {
            get {
                return this.diskpatternField;
            }
            set {
                this.diskpatternField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public callbackpattern callbackpattern {
            get {
                return this.callbackpatternField;
            }
            set {
                this.callbackpatternField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class scheduleTaskOUTPara {
        
        private uint taskidField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint taskid {
            get {
                return this.taskidField;
            }
            set {
                this.taskidField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class GetCallbackNameListINPara {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class GetCallbackNameListOUTPara {
        
        private CALLBACK[] callbacknamelistField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CALLBACK[] callbacknamelist {
            get {
                return this.callbacknamelistField;
            }
            set {
                this.callbacknamelistField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AsynchMsgMailrunStatus {
        
        mailrunComplete,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    public enum BatchCounterSpecifier {
        
        CUMULATIVE,
        
        RESETTABLE,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    public enum BatchCounterType {
        
        POSTAL,
        
        SEAL_ONLY,
        
        NON_POSTAL,
        
        PERMIT,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    public enum ConditionNames {
        
        SC_COMMS_WF_COND,
        
        SC_OPER_STATE_WF_COND,
        
        PSD_STATE_WF_COND,
        
        INDICIA_INK_WF_COND,
        
        BLACK_POSTAL_INK_WF_COND,
        
        SPOTK_INK_WF_COND,
        
        COLOR_INK_WF_COND,
        
        AVAILABLE_FUNDS_WF_COND,
        
        PRINT_ENGINE_STATE_WF_COND,
        
        TAPE_WF_COND,
        
        POSTAL_INSPECTION_DUE_WF_COND,
        
        COVER_OPEN_WF_COND,
        
        SEALER_LEVEL_WF_COND,
        
        TX_RECORD_UPLOAD_REQUIRED_WF_COND,
        
        POSTAGE_ID_LOCKOUT_WF_COND,
        
        SPOTK_INSTALL_WF_COND,
        
        MS1_CLOCKS_OUT_OF_SYNC_WF_COND,
        
        POSTAL_PRINTHEAD_WF_COND,
        
        SPOTK_PRINTHEAD_WF_COND,
        
        COLOR_PRINTHEAD_WF_COND,
        
        ATTACHED_SCALE_STATE_WF_COND,
        
        ATTACHED_SCALE_DATA_WF_COND,
        
        WOW_CAL_WF_COND,
        
        STACKER_WF_COND,
        
        COLOR_MAGENTA_INK_WF_COND,
        
        COLOR_YELLOW_INK_WF_COND,
        
        COLOR_CYAN_INK_WF_COND,
        
        COLOR_BLACK_INK_WF_COND,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    public enum LockStates {
        
        unlocked,
        
        lockui,
        
        lockspend,
    }

    public enum OpenOptions {
        
        OpenAll,
        
        OpenAsync,
        
        OpenSync,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    public enum PostageEntryStatusType {
        
        NotAllowed,
        
        InProgress,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    public enum ShutdownEventType {
        
        Normal,
        
        EnergyStar,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    public enum ValidEventType {
        
        tripStatus,
        
        errorEvents,
    }

    public class Scheduler {
        private string _mMachineId;
        public string MachineId {
            get {
                return this._mMachineId;
            }
            set {
               this._mMachineId=value;
            }
        }
        private Scheduler()
        {
        }
        public Scheduler(string machineId)
        {   
            this._mMachineId =machineId;
        }
        
        public deleteTaskOUTPara deleteTask(
            deleteTaskINPara InputParameter)
        {
            try
            {
                string strMethodName=System.Reflection.MethodBase.GetCurrentMethod().Name;
                string strServiceName= this.GetType().Name;
                ProxyCategoryService proxyService = new ProxyCategoryService(_mMachineId,ServiceRequestType.CategoryServiceRequest);
                return proxyService.CategoryRequestWrapper<deleteTaskINPara,deleteTaskOUTPara>(ref InputParameter,strServiceName,strMethodName);
            }
            catch(Exception ex) 
            { 
                throw ex;
            }
        }
        
        public deleteSystemStatusTaskOUTPara deleteSystemStatusTask(
            deleteSystemStatusTaskINPara InputParameter)
        {
            try
            {
                string strMethodName=System.Reflection.MethodBase.GetCurrentMethod().Name;
                string strServiceName= this.GetType().Name;
                ProxyCategoryService proxyService = new ProxyCategoryService(_mMachineId,ServiceRequestType.CategoryServiceRequest);
                return proxyService.CategoryRequestWrapper<deleteSystemStatusTaskINPara,deleteSystemStatusTaskOUTPara>(ref InputParameter,strServiceName,strMethodName);
            }
            catch(Exception ex) 
            { 
                throw ex;
            }
        }
        
        public GetCallbackNameListOUTPara GetCallbackNameList(
            GetCallbackNameListINPara InputParameter)
        {
            try
            {
                string strMethodName=System.Reflection.MethodBase.GetCurrentMethod().Name;
                string strServiceName= this.GetType().Name;
                ProxyCategoryService proxyService = new ProxyCategoryService(_mMachineId,ServiceRequestType.CategoryServiceRequest);
                return proxyService.CategoryRequestWrapper<GetCallbackNameListINPara,GetCallbackNameListOUTPara>(ref InputParameter,strServiceName,strMethodName);
            }
            catch(Exception ex) 
            { 
                throw ex;
            }
        }
        
        public getTaskListOUTPara getTaskList(
            getTaskListINPara InputParameter)
        {
            try
            {
                string strMethodName=System.Reflection.MethodBase.GetCurrentMethod().Name;
                string strServiceName= this.GetType().Name;
                ProxyCategoryService proxyService = new ProxyCategoryService(_mMachineId,ServiceRequestType.CategoryServiceRequest);
                return proxyService.CategoryRequestWrapper<getTaskListINPara,getTaskListOUTPara>(ref InputParameter,strServiceName,strMethodName);
            }
            catch(Exception ex) 
            { 
                throw ex;
            }
        }
        
        public getTaskByIDOUTPara getTaskByID(
            getTaskByIDINPara InputParameter)
        {
            try
            {
                string strMethodName=System.Reflection.MethodBase.GetCurrentMethod().Name;
                string strServiceName= this.GetType().Name;
                ProxyCategoryService proxyService = new ProxyCategoryService(_mMachineId,ServiceRequestType.CategoryServiceRequest);
                return proxyService.CategoryRequestWrapper<getTaskByIDINPara,getTaskByIDOUTPara>(ref InputParameter,strServiceName,strMethodName);
            }
            catch(Exception ex) 
            { 
                throw ex;
            }
        }
        
        public scheduleTaskOUTPara scheduleTask(
            scheduleTaskINPara InputParameter)
        {
            try
            {
                string strMethodName=System.Reflection.MethodBase.GetCurrentMethod().Name;
                string strServiceName= this.GetType().Name;
                ProxyCategoryService proxyService = new ProxyCategoryService(_mMachineId,ServiceRequestType.CategoryServiceRequest);
                return proxyService.CategoryRequestWrapper<scheduleTaskINPara,scheduleTaskOUTPara>(ref InputParameter,strServiceName,strMethodName);
            }
            catch(Exception ex) 
            { 
                throw ex;
            }
        }
    }
    enum ServiceRequestType {
        
        ManufacturingServiceRequest,
        
        CommunicationsServiceRequest,
        
        CategoryServiceRequest,
    }
}
