using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using msoneproxy;

namespace msoneproxy
{
    #region SetPbpTransactionInProgressState

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setPbpTransactionInProgessStateINPara {
        
        private string stateField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setPbpTransactionInProgessStateOUTPara {
        
    }
	#endregion
	
    #region UpdatePbpTransactionProgressBar

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class updatePbpTransactionProgressBarINPara {
        
        private string percentCompleteField;
        
        private string totalFileCntField;
        
        private string currentFileNumField;
        
        private string fileNameField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string percentComplete {
            get {
                return this.percentCompleteField;
            }
            set {
                this.percentCompleteField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string totalFileCnt {
            get {
                return this.totalFileCntField;
            }
            set {
                this.totalFileCntField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string currentFileNum {
            get {
                return this.currentFileNumField;
            }
            set {
                this.currentFileNumField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string fileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class updatePbpTransactionProgressBarOUTPara {
        
    }
	#endregion
	
    #region sendTransactionUploadReq

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class sendTransactionUploadReqINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class sendTransactionUploadReqOUTPara {
    }
    #endregion    

	#region getMeterInfo_psdInfo

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterInfo_psdInfoZalberioSerialNumFieldINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterInfo_psdInfoZalberioSerialNumFieldOUTPara {
        
        private string zalberioSerialNumField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ZalberioSerialNum
        {
            get
            {
                return this.zalberioSerialNumField;
            }
            set
            {
                this.zalberioSerialNumField = value;
            }
        }
    }
	#endregion

    #region getMeterInfo_controlSumField

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterInfo_controlSumFieldINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterInfo_controlSumFieldOUTPara {
        
        private string controlSumField;
        
        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string controlSum {
            get {
                return this.controlSumField;
            }
            set {
                this.controlSumField = value;
            }
        }
    }
	#endregion

    #region getMeterInfo_controlSumFieldRaw
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterInfo_controlSumFieldRawINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterInfo_controlSumFieldRawOUTPara {
        
        private string controlSumField;
        
        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string controlSum {
            get {
                return this.controlSumField;
            }
            set {
                this.controlSumField = value;
            }
        }
    }
	#endregion

    #region getMeterFunds_FundsUsed

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsUsedINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsUsedOUTPara {
        
        private string fundsUsedField;
        
        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FundsUsed {
            get {
                return this.fundsUsedField;
            }
            set {
                this.fundsUsedField = value;
            }
        }
    }
    #endregion

    #region getMeterFunds_FundsUsedRaw

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsUsedRawINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsUsedRawOUTPara {
        
        private string fundsUsedField;
        
        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FundsUsed {
            get {
                return this.fundsUsedField;
            }
            set {
                this.fundsUsedField = value;
            }
        }
    }
    #endregion

	#region getMeterFunds_FundsAvailable
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsAvailableINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsAvailableOUTPara {
        
        private string fundsAvailableField;
        
        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FundsAvailable {
            get {
                return this.fundsAvailableField;
            }
            set {
                this.fundsAvailableField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsAvailableRawINPara {
    }
        
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterFunds_FundsAvailableRawOUTPara {
        private string fundsAvailableField;
        
        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FundsAvailable {
            get {
                return this.fundsAvailableField;
            }
            set {
                this.fundsAvailableField = value;
            }
        }
    }
    #endregion
    
	#region getPbpCounters
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class COUNTER_DATA
    {
        
        private BatchCounterType counterTypeField;
        
        private bool counterTypeFieldSpecified;
        
        private BatchCounterSpecifier cumOrResettableField;
        
        private bool cumOrResettableFieldSpecified;
        
        private string typeTextField;
        
        private string footerTextField;
        
        private string dateTimeStrField;
        
        private string showValueField;
        
        private string resettableDialogTextField;
        
        private string resettableValueField;
        
        private string resettablePieceCountField;
        
        private string numResettablePieceCountField;
        
        private string cumDialogTextField;
        
        private string cumValueField;
        
        private string cumPieceCountField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public BatchCounterType counterType {
            get {
                return this.counterTypeField;
            }
            set {
                this.counterTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool counterTypeSpecified {
            get {
                return this.counterTypeFieldSpecified;
            }
            set {
                this.counterTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public BatchCounterSpecifier cumOrResettable {
            get {
                return this.cumOrResettableField;
            }
            set {
                this.cumOrResettableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cumOrResettableSpecified {
            get {
                return this.cumOrResettableFieldSpecified;
            }
            set {
                this.cumOrResettableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string typeText {
            get {
                return this.typeTextField;
            }
            set {
                this.typeTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string footerText {
            get {
                return this.footerTextField;
            }
            set {
                this.footerTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dateTimeStr {
            get {
                return this.dateTimeStrField;
            }
            set {
                this.dateTimeStrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string showValue {
            get {
                return this.showValueField;
            }
            set {
                this.showValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string resettableDialogText {
            get {
                return this.resettableDialogTextField;
            }
            set {
                this.resettableDialogTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string resettableValue {
            get {
                return this.resettableValueField;
            }
            set {
                this.resettableValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string resettablePieceCount {
            get {
                return this.resettablePieceCountField;
            }
            set {
                this.resettablePieceCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string numResettablePieceCount {
            get {
                return this.numResettablePieceCountField;
            }
            set {
                this.numResettablePieceCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cumDialogText {
            get {
                return this.cumDialogTextField;
            }
            set {
                this.cumDialogTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cumValue {
            get {
                return this.cumValueField;
            }
            set {
                this.cumValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cumPieceCount {
            get {
                return this.cumPieceCountField;
            }
            set {
                this.cumPieceCountField = value;
            }
        }
    }
	#endregion

    #region setWeight
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setWeightINPara {
        
        private string weigthField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string weigth {
            get {
                return this.weigthField;
            }
            set {
                this.weigthField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setWeightOUTPara {
    }
    #endregion

    #region getWeight
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getWeightINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getWeightOUTPara {
        
        private string weigthField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string weigth {
            get {
                return this.weigthField;
            }
            set {
                this.weigthField = value;
            }
        }
    }
    #endregion

    #region setSelectedJob
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setSelectedJobINPara {
        
        private string jobNameField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string jobName {
            get {
                return this.jobNameField;
            }
            set {
                this.jobNameField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setSelectedJobOUTPara {
    }
    #endregion

    #region setDefaultJob
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setDefaultJobINPara {
        
        private string jobNameField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string jobName {
            get {
                return this.jobNameField;
            }
            set {
                this.jobNameField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setDefaultJobOUTPara {
    }
    #endregion

    #region getJobNameList
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getJobNameListINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getJobNameListOUTPara {
        
        private string[] jobNameListField;
        
        [XmlArrayItemAttribute("jobName", Form= System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [XmlArrayAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] jobNameList {
            get {
                return this.jobNameListField;
            }
            set {
                this.jobNameListField = value;
            }
        }
    }
    #endregion

    #region getJobPostage
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getJobPostageINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getJobPostageOUTPara {
        
        private string postageField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string postage {
            get {
                return this.postageField;
            }
            set {
                this.postageField = value;
            }
        }
    }
    #endregion

    #region cmdAction
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class cmdActionINPara {
        
        private string actionField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class cmdActionOUTPara {
    }
    #endregion

    #region setPieceCount
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setPieceCountINPara {
        
        private uint pieceCountField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint pieceCount {
            get {
                return this.pieceCountField;
            }
            set {
                this.pieceCountField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setPieceCountOUTPara {
    }
    #endregion

    #region setEnvStartPieceCount
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setEnvStartPieceCountINPara {
        
        private uint pieceCountField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint pieceCount {
            get {
                return this.pieceCountField;
            }
            set {
                this.pieceCountField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setEnvStartPieceCountOUTPara {
    }
    #endregion

    #region setTapeStartPieceCount
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setTapeStartPieceCountINPara {
        
        private uint pieceCountField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint pieceCount {
            get {
                return this.pieceCountField;
            }
            set {
                this.pieceCountField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setTapeStartPieceCountOUTPara {
    }
    #endregion

    #region setDefaultView
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setDefaultViewINPara {
        
        private string viewNameField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string viewName {
            get {
                return this.viewNameField;
            }
            set {
                this.viewNameField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class setDefaultViewOUTPara {
    }
    #endregion

    #region postageEntryDone
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class postageEntryDoneINPara {
        
        private string postageField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string postage {
            get {
                return this.postageField;
            }
            set {
                this.postageField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class postageEntryDoneOUTPara {
    }
    #endregion

    #region getLocalizedHighValueWarning
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getLocalizedHighValueWarningINPara {
        
        private string cultureCodeField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CultureCode {
            get {
                return this.cultureCodeField;
            }
            set {
                this.cultureCodeField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getLocalizedHighValueWarningOUTPara {
        
        private string highValueWarningField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string highValueWarning {
            get {
                return this.highValueWarningField;
            }
            set {
                this.highValueWarningField = value;
            }
        }
    }
    #endregion

    #region resetBatchCounter
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class resetBatchCounterINPara {
        
        private BatchCounterType counterTypeField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public BatchCounterType counterType {
            get {
                return this.counterTypeField;
            }
            set {
                this.counterTypeField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class resetBatchCounterOUTPara {
    }
    #endregion

    #region getMeterCounter
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterCounterINPara {
        
        private BatchCounterType counterTypeField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public BatchCounterType counterType {
            get {
                return this.counterTypeField;
            }
            set {
                this.counterTypeField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getMeterCounterOUTPara {
        
        private COUNTER_DATA cOUNTER_DATAField;
        
        public COUNTER_DATA COUNTER_DATA {
            get {
                return this.cOUNTER_DATAField;
            }
            set {
                this.cOUNTER_DATAField = value;
            }
        }
    }
    #endregion

    #region isActionComplete
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class isActionCompleteINPara {
        
        private string actionField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class isActionCompleteOUTPara {
        
        private bool actionCompleteField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool actionComplete {
            get {
                return this.actionCompleteField;
            }
            set {
                this.actionCompleteField = value;
            }
        }
    }
    #endregion

    #region getCurrentJobInformation
    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getCurrentJobInformationINPara {
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class getCurrentJobInformationOUTPara {
        
        private string jobNameField;
        
        private string postageField;
        
        private uint pieceCountField;
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string jobName {
            get {
                return this.jobNameField;
            }
            set {
                this.jobNameField = value;
            }
        }
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string postage {
            get {
                return this.postageField;
            }
            set {
                this.postageField = value;
            }
        }
        
        [XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint pieceCount {
            get {
                return this.pieceCountField;
            }
            set {
                this.pieceCountField = value;
            }
        }
    }
    #endregion
}
