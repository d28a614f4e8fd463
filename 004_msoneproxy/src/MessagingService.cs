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
	#endregion

    #region getMeterFunds_FundsUsedRaw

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
    #endregion
}
