#pragma warning disable 1591

using System;  
using System.Text;  
using System.Xml;  
using System.IO;  
using System.Net;  
using System.Net.Sockets;  
using System.Net.NetworkInformation;  
using System.Xml.Serialization;
  
namespace msoneproxy  
{   
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public partial class GetRateContextOutPara
    {

        private uint weightField;

        private bool weightFieldSpecified;

        private uint weightTypeField;

        private bool weightTypeFieldSpecified;

        private uint modeField;

        private bool modeFieldSpecified;

        private string printDateField;

        private string effectiveDateField;

        private string rateFileNameField;

        private string tsdataFileNameField;

        private string tsidFileNameField;

        private bool errorSetField;

        private bool kipModeField;

        private string kipRateField;

        private bool reverseKipField;

        private bool reverseKipFieldSpecified;

        private string selectedPostalCodeField;

        private string selectedPostalZoneField;

        private string postalCodeFormatField;

        private string postalZoneFormatField;

        private uint physicalCarrierTokenField;

        private bool physicalCarrierTokenFieldSpecified;

        private PpmErrorInfo errorInfoField;

        private PPM_RATE_VALUE baseRateField;

        private PPM_RATE_VALUE totalRateField;

        private PPM_COUNTRY_INFO selectedCountryField;

        private PPM_PRODUCT_DATA selectedPostalCarrierField;

        private PPM_PRODUCT_DATA selectedPostalClassField;

        private PPM_PRODUCT_DATA[] carriersField;

        private PPM_PRODUCT_DATA[] classesField;

        private PPM_FEE_DATA[] selectedFeesField;

        private PPM_FEE_DATA[] availableFeesField;

        private PPM_COUNTRY_INFO[] countriesField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint weight
        {
            get
            {
                return this.weightField;
            }
            set
            {
                this.weightField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool weightSpecified
        {
            get
            {
                return this.weightFieldSpecified;
            }
            set
            {
                this.weightFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint weightType
        {
            get
            {
                return this.weightTypeField;
            }
            set
            {
                this.weightTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool weightTypeSpecified
        {
            get
            {
                return this.weightTypeFieldSpecified;
            }
            set
            {
                this.weightTypeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool modeSpecified
        {
            get
            {
                return this.modeFieldSpecified;
            }
            set
            {
                this.modeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string printDate
        {
            get
            {
                return this.printDateField;
            }
            set
            {
                this.printDateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string effectiveDate
        {
            get
            {
                return this.effectiveDateField;
            }
            set
            {
                this.effectiveDateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string rateFileName
        {
            get
            {
                return this.rateFileNameField;
            }
            set
            {
                this.rateFileNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string tsdataFileName
        {
            get
            {
                return this.tsdataFileNameField;
            }
            set
            {
                this.tsdataFileNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string tsidFileName
        {
            get
            {
                return this.tsidFileNameField;
            }
            set
            {
                this.tsidFileNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool errorSet
        {
            get
            {
                return this.errorSetField;
            }
            set
            {
                this.errorSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool kipMode
        {
            get
            {
                return this.kipModeField;
            }
            set
            {
                this.kipModeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string kipRate
        {
            get
            {
                return this.kipRateField;
            }
            set
            {
                this.kipRateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool reverseKip
        {
            get
            {
                return this.reverseKipField;
            }
            set
            {
                this.reverseKipField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reverseKipSpecified
        {
            get
            {
                return this.reverseKipFieldSpecified;
            }
            set
            {
                this.reverseKipFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string selectedPostalCode
        {
            get
            {
                return this.selectedPostalCodeField;
            }
            set
            {
                this.selectedPostalCodeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string selectedPostalZone
        {
            get
            {
                return this.selectedPostalZoneField;
            }
            set
            {
                this.selectedPostalZoneField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string postalCodeFormat
        {
            get
            {
                return this.postalCodeFormatField;
            }
            set
            {
                this.postalCodeFormatField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string postalZoneFormat
        {
            get
            {
                return this.postalZoneFormatField;
            }
            set
            {
                this.postalZoneFormatField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint physicalCarrierToken
        {
            get
            {
                return this.physicalCarrierTokenField;
            }
            set
            {
                this.physicalCarrierTokenField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool physicalCarrierTokenSpecified
        {
            get
            {
                return this.physicalCarrierTokenFieldSpecified;
            }
            set
            {
                this.physicalCarrierTokenFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PpmErrorInfo errorInfo
        {
            get
            {
                return this.errorInfoField;
            }
            set
            {
                this.errorInfoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PPM_RATE_VALUE baseRate
        {
            get
            {
                return this.baseRateField;
            }
            set
            {
                this.baseRateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PPM_RATE_VALUE totalRate
        {
            get
            {
                return this.totalRateField;
            }
            set
            {
                this.totalRateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PPM_COUNTRY_INFO selectedCountry
        {
            get
            {
                return this.selectedCountryField;
            }
            set
            {
                this.selectedCountryField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PPM_PRODUCT_DATA selectedPostalCarrier
        {
            get
            {
                return this.selectedPostalCarrierField;
            }
            set
            {
                this.selectedPostalCarrierField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PPM_PRODUCT_DATA selectedPostalClass
        {
            get
            {
                return this.selectedPostalClassField;
            }
            set
            {
                this.selectedPostalClassField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public PPM_PRODUCT_DATA[] carriers
        {
            get
            {
                return this.carriersField;
            }
            set
            {
                this.carriersField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public PPM_PRODUCT_DATA[] classes
        {
            get
            {
                return this.classesField;
            }
            set
            {
                this.classesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public PPM_FEE_DATA[] selectedFees
        {
            get
            {
                return this.selectedFeesField;
            }
            set
            {
                this.selectedFeesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public PPM_FEE_DATA[] availableFees
        {
            get
            {
                return this.availableFeesField;
            }
            set
            {
                this.availableFeesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public PPM_COUNTRY_INFO[] countries
        {
            get
            {
                return this.countriesField;
            }
            set
            {
                this.countriesField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public partial class GetRateContextInPara
    {
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PpmErrorInfo
    {

        private uint errorCodeField;

        private string errorDescriptionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint errorCode
        {
            get
            {
                return this.errorCodeField;
            }
            set
            {
                this.errorCodeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errorDescription
        {
            get
            {
                return this.errorDescriptionField;
            }
            set
            {
                this.errorDescriptionField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PPM_RATE_VALUE
    {

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PPM_COUNTRY_INFO
    {

        private string nameField;

        private string codeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PPM_PRODUCT_DATA
    {

        private string nameField;

        private uint tokenField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint token
        {
            get
            {
                return this.tokenField;
            }
            set
            {
                this.tokenField = value;
            }
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PPM_FEE_DATA
    {

        private string nameField;

        private uint tokenField;

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint token
        {
            get
            {
                return this.tokenField;
            }
            set
            {
                this.tokenField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    internal sealed class ProxySerializer
    {
        #region Static Public Methods

        public static T fromXML<T>(ref string xml)
        {
            StringReader stringReader = null;
            XmlTextReader reader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                stringReader = new StringReader(xml);
                reader = new XmlTextReader(stringReader);
                reader.XmlResolver = null;
                return (T)serializer.Deserialize(reader);
            }
            catch (System.Xml.XmlException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (stringReader != null)
                {
                    stringReader.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }

        }

        public static void toXML<T>(ref T customClass, ref string xmlString)
        {

            MemoryStream objectMemoryStream = null;
            TextWriter objectTextWriter = null;
            try
            {
                objectMemoryStream = new System.IO.MemoryStream();
                objectTextWriter = new System.IO.StreamWriter(objectMemoryStream, Encoding.Unicode);
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(objectTextWriter, customClass);

                int memoryStreamLength = (int)objectMemoryStream.Length;
                byte[] byteArray = new byte[memoryStreamLength];
                objectMemoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                objectMemoryStream.Read(byteArray, 0, memoryStreamLength);

                UnicodeEncoding streamByteEncoding = new UnicodeEncoding();

                xmlString = streamByteEncoding.GetString(byteArray).Trim();
            }
            catch (System.Exception ex)
            {
                xmlString = System.String.Empty;
                throw ex;
            }
            finally
            {
                if (objectMemoryStream != null)
                {
                    objectMemoryStream.Close();
                }
                if (objectTextWriter != null)
                {
                    objectTextWriter.Close();
                }

            }
        }
        #endregion

    }

internal  class ProxyCategoryService : ProxyService  
{  
    //Private Member variables  
    private ServiceRequestType _mServiceRequestType;
    private ProxyCategoryService()  
    {     
    }

    public ProxyCategoryService(string machineId, ServiceRequestType serviceRequestType)  
    {  
        _ms1Request = new MS1ApiRequest();       
        _ms1Response = new MS1ApiResponse();     
        _mMachineId = machineId;  
        _mServiceRequestType = serviceRequestType;
    }  

    public MS1ApiRequest MS1APIRequest  
    {  
        get { return _ms1Request; }  
        set { _ms1Request = value; }  
    }  

    public MS1ApiResponse MS1ApiResponse  
    {  
        get { return _ms1Response; }  
    }  
  
    //Private method to Call Service Function  
    private Categories CategoryRequest(Categories CatogryReq)  
    {  
         //Call the Interface defined by Client  
        try  
        {  
            string categoryName, functionName;
            switch (_mServiceRequestType)
            {
                case ServiceRequestType.ManufacturingServiceRequest:
                    categoryName = "ManufacturingService";
                    functionName = "ManufacturingRequest";
                    break;
                case ServiceRequestType.CommunicationsServiceRequest:
                    categoryName = "CommunicationService";
                    functionName = "CommunicationRequest";
                    break;
                default: //CategoryServiceRequest
                    categoryName = GetType().Name;
                    functionName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    break;
            }

    Categories catoOut = null;  
            this.processMS1APIServiceCall<Categories, Categories>(ref CatogryReq, ref catoOut,categoryName, functionName);  
            return catoOut;  
        }  
        catch (System.Exception ex )  
        {  
            throw ex;  
        }  
    }  
  
    public OutPara CategoryRequestWrapper<InPara, OutPara>(ref InPara In, string catogryName, string functionName)  
    {  
        try  
        {  
            string inXmlString = "";  
  
            //Serialize InPara  
            ProxySerializer.toXML<InPara>(ref In, ref inXmlString);  
  
            //Create Category object with input paramter for calling Interface defined by Client  
            Categories catoInObj = new Categories();  
            catoInObj.Categorys = new CategoriesCategory[1];  
            catoInObj.Categorys[0] = new CategoriesCategory();  
            catoInObj.Categorys[0].Name = catogryName;  
            catoInObj.Categorys[0].Version = "1.0.0";  
            CategoriesCategoryFunction func = new CategoriesCategoryFunction();  
            func.Name = functionName;  
  
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();  
            System.IO.MemoryStream memStream =  
                new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(inXmlString));  
  
            //Load the stream to xmlDocument and DocumentElement  
            xmldoc.Load(memStream);  
            System.Xml.XmlElement docElement = xmldoc.DocumentElement;  
            //Assign the Input paramter to Function  
            func.ParamterString = docElement;  
            catoInObj.Categorys[0].Function = new CategoriesCategoryFunction[1];  
            catoInObj.Categorys[0].Function[0] = func;  
  
            Categories catoOut = null;  
            //Call exixting function to interface to networked service  
            catoOut = CategoryRequest(catoInObj);  
  
            if (catoOut == null)  
            {  
                throw new System.Exception("Catogeries is null");  
            }  
  
            string outXmlString = catoOut.Categorys[0].Function[0].ParamterString.OuterXml;  
  
            return ProxySerializer.fromXML<OutPara>(ref outXmlString);  
        }  
        catch (System.Exception passthroughEx)  
        {  
            throw passthroughEx;  
        }  
    }  
}  

internal sealed class ProxySyncConnection  
{  
    #region Member Variables  
  
    private Socket _socket;  
    private string _address;  
    private int _port;  
    private bool _isIPv6;  
  
    #endregion  
  
    #region Constructor  
  
    // Sync Connection constructor  
    public ProxySyncConnection(string address, int port, bool isIPv6)  
    {  
        _address = address;  
        _port = port;  
        _isIPv6 = isIPv6;  
  
        connect();  
    }  
  
    #endregion  
  
    // Close connection  
    public void close()  
    {  
        closeConnection();  
    }  

    private string removeNulls(string strdata)
    {
        string strfinaldata = "";
        char[] dataChars = strdata.ToCharArray();
        for (int i = 0; i < dataChars.Length; i++)
        {
            if (dataChars[i] != 0)
            {
                strfinaldata = strfinaldata + dataChars[i];
            }
        }
        return strfinaldata;
    }
  
    #region Socket Send/Receive  
    //Sync Socket send and receive        
    public void sendReceiveData(ref string datatoSend, ref string receiveData,int timeOutValue)  
    {  
        try  
        {
         
            // Translate the passed message into 
            // a UNICODE byte array.  
        
            byte[] byteData =  System.Text.Encoding.Unicode.GetBytes(datatoSend);
            byte[] buffer = new byte[10000];
            Decoder d = System.Text.Encoding.Unicode.GetDecoder();
      
            // Send the data through the socket.  
            int bytesSend = _socket.Send(byteData);
  
            bool receiveComplete = false;  
            do  
            {  
                //Read Message - possibly come in 2 chucks  
                IAsyncResult asynRecv = _socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, null, null);

                if (asynRecv.AsyncWaitHandle.WaitOne(timeOutValue, false))
                {
                    int bytesRec = _socket.EndReceive(asynRecv);
                    // No bytes means the server closed the connection before the end tag came.
                    if (bytesRec == 0)
                    {
                        throw new System.Exception("Connection closed before the complete response");
                    }

                    char[] chars = new char[bytesRec + 1];
                    d.GetChars(buffer, 0, bytesRec, chars, 0);
                    string finalRespString = new string(chars);
                    receiveData += removeNulls(finalRespString);

                    receiveComplete = receiveData.Contains("</MS1ApiResponse>");
                }
                else
                {
                    close();
                    throw new System.Exception("Connection Timed Out after " + timeOutValue.ToString() + " milliSeconds");
                }
                
            } while (!receiveComplete);  
  
        }  
        catch (System.Net.Sockets.SocketException sockEx)  
        {  
            //Catch the soecket exception  
            throw sockEx;  
        }  
        catch (System.ObjectDisposedException objDispEx)  
        {  
            throw objDispEx;  
        }  
        catch (System.Exception ex)  
        {  
            throw ex;  
        }  
    }  
    #endregion  
    #region Connect/Close Connection
    private void connect()  
    {  
        try  
        {  
            // Establish the remote endpoint for the socket.  
            IPHostEntry host = null;
            IPAddress ipAddresss = null;
            
            if (!IPAddress.TryParse(_address, out ipAddresss))
            {
                AddressFamily addressFamily = _isIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
                host = Dns.GetHostEntry(_address);

                foreach(IPAddress address in host.AddressList)
                {
                    if (address.AddressFamily == addressFamily)
                    {
                        ipAddresss = address;
                        break;
                    }
                }
            }

            if (ipAddresss == null)
            {
                throw new Exception("Invalid Host Entry");
            }

            // Create a TCP/IP  socket.  
            _socket = new Socket(ipAddresss.AddressFamily,  
                SocketType.Stream, ProtocolType.Tcp);

            IPEndPoint remoteEndPoint = new IPEndPoint(ipAddresss, _port);
            //Connect to server  
            _socket.Connect(remoteEndPoint);  
        }  
        catch (System.Net.Sockets.SocketException ex)  
        {  
            if (_socket != null)
            {
                _socket.Close();
            }
            throw ex;  
        }  
    }

    private void closeConnection()  
    {  
        try  
        {  
            _socket.Close();  
        }  
        catch (System.Exception ex)  
        {  
            throw ex;  
        }  
    }  
    #endregion  
}  

public class PPM  
{  
    // Private Member variables  
    private string _mMachineId;  
  
    /// <summary>  
    /// MachineId to  identify client machines  
    /// </summary>  
    public string MachineId  
    {  
        get { return _mMachineId; }  
        set { _mMachineId = value; }  
    }  
  
    private PPM()  
    {  
    }  

    public PPM(string machineId)  
    {  
        _mMachineId = machineId;  
    }  


    public GetRateContextOutPara GetRateContext(GetRateContextInPara InputParameter)
    {
        try
        {
            string funcName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string catoName = this.GetType().Name;
            ProxyCategoryService cService = new ProxyCategoryService(_mMachineId, ServiceRequestType.CategoryServiceRequest);
            return cService.CategoryRequestWrapper<GetRateContextInPara, GetRateContextOutPara>(ref InputParameter, catoName, funcName);
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }  
}  

#pragma warning restore 1591

}  
