/*
 * Base for synchronous service calls that wrap a typed parameter object in an MS1ApiRequest
 * envelope and unwrap the typed result. processMS1APIServiceCall serializes the input and embeds
 * its root element as CDATA text. It then builds the header and body with formMS1Request, sends
 * them through the shared connector with placeProxyCall, checks ErrorInfo with
 * ValidateMs1Response, and deserializes the response data as the output type. The request and
 * response live in protected fields, so these steps must run in that order on one instance, and
 * each call replaces the previous envelope.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Net.Sockets;

namespace msoneproxy
{
    public abstract class ProxyService
    {
        protected MS1ApiRequest _ms1Request;
        protected MS1ApiResponse _ms1Response;
        /// <summary>
        /// Taken from ProxyConnector.Instance when the service object is constructed.
        /// </summary>
        protected ProxyConnector _mProxyConnector = ProxyConnector.Instance;
        protected string _mMachineId;


        /// <summary>
        /// Replaces every header and body part of _ms1Request, which must already exist because
        /// only its members are created here. Each call gets a fresh GUID as the transaction ID,
        /// and the password is looked up by the machine ID that also serves as the user name.
        /// </summary>
        protected void formMS1Request(string ServiceName, string ServiceType, ref string RequestData)
        {
            _ms1Request.MS1ApiRequestMS1ApiHeader = new MS1ApiRequestMS1ApiHeader();
            _ms1Request.MS1ApiRequestMS1ApiHeader.Version = "1.0.0";
            _ms1Request.MS1ApiRequestMS1ApiHeader.Security = new MS1ApiRequestMS1ApiHeaderSecurity();
            _ms1Request.MS1ApiRequestMS1ApiHeader.Security.UserName = _mMachineId;
            _ms1Request.MS1ApiRequestMS1ApiHeader.Security.UserPassword = _mProxyConnector.getDevicePassword(_mMachineId);
            _ms1Request.MS1ApiRequestMS1ApiHeader.TransactionDetails = new MS1ApiRequestMS1ApiHeaderTxDetails();
            _ms1Request.MS1ApiRequestMS1ApiHeader.TransactionDetails.TransactionID = Guid.NewGuid().ToString();
            _ms1Request.MS1ApiRequestMS1ApiHeader.TransactionDetails.TransactionType = ServiceName;
            _ms1Request.MS1ApiRequestMS1ApiBody = new MS1ApiRequestMS1ApiBody();
            _ms1Request.MS1ApiRequestMS1ApiBody.ApiRequest = new MS1ApiRequestMS1ApiBodyApiRequest();
            _ms1Request.MS1ApiRequestMS1ApiBody.ApiRequest.RequestType = ServiceType;
            // "<![CDATA[" + XML representation of service input parameter + "]]>"
            _ms1Request.MS1ApiRequestMS1ApiBody.ApiRequest.RequestData = RequestData;
        }


        /// <summary>
        /// Convert the parameter structure to XML format and invoke the MS1API
        /// It also deserialize the MS1API response and returns the service return object
        /// </summary>
        /// <typeparam name="InPara">Input Parameter structure Type</typeparam>
        /// <typeparam name="OutPara">Output Parameter structure Type</typeparam>
        /// <param name="In">Input Parameter structure object which needs to be converted to XML format</param>
        /// <param name="returnout">Output Parameter structure object (valid only if the service call is success)</param>
        /// <param name="ServiceName">Name of the service to be invoked</param>
        /// <param name="ServiceType">Type of the service to be invoked</param>
        protected void processMS1APIServiceCall<InPara, OutPara>(ref InPara In, ref OutPara returnout,
                                                        string ServiceName, string ServiceType)
        {
            try
            {
                System.String xmlARequest = "";

                ProxySerializer.toXML<InPara>(ref In,
                                            ref xmlARequest);
                // The text is turned into UTF-16 bytes and reparsed so that only the document
                // element's OuterXml is kept below, without the XML declaration.
                MemoryStream memoryStream = new
                                              MemoryStream(Encoding.Unicode.GetBytes(xmlARequest));

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(memoryStream);

                XmlElement element = xmlDocument.DocumentElement;
                // For example, a root element <In a="1"/> becomes the string <![CDATA[<In
                // a="1"/>]]>, which is stored in RequestData.
                string XMLData = "<![CDATA[" + element.OuterXml + "]]>";

                formMS1Request(ServiceName, ServiceType, ref  XMLData);
                placeProxyCall();
                // Validation runs before the response data is read, so a reported error surfaces
                // as its description rather than as a missing-data failure.
                ValidateMs1Response();

                string xmlResponse = _ms1Response.ResponseApiBody.ApiResponse.ResponseData.OuterXml;

                // The whole ResponseData node is read as the output type; a null result is then
                // reported as an error.
                returnout = ProxySerializer.fromXML<OutPara>(ref xmlResponse);

                if (returnout == null)
                    throw new Exception("ReturnParameter is null");
            }
            catch (SocketException se)
            {
                throw se;
            }
            catch (Exception e)
            {
                // Any non-socket exception is rewrapped with its message and its own inner
                // exception, so the caught exception object itself is not kept; a SocketException
                // passes through.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Serializes the current _ms1Request, sends it for _mMachineId and blocks until
        /// sendSyncMessage fills receiveXML, then replaces _ms1Response. logMessages is called on
        /// both texts but has an empty body.
        /// </summary>
        protected void placeProxyCall()
        {
            try
            {
                string sendXML = "";
                string receiveXML = "";

                ProxySerializer.toXML<MS1ApiRequest>(ref _ms1Request,
                                             ref sendXML);
                logMessages(ref sendXML);
                _mProxyConnector.sendSyncMessage(_mMachineId, ref sendXML, ref receiveXML);
                logMessages(ref receiveXML);
                _ms1Response = ProxySerializer.fromXML<MS1ApiResponse>(ref receiveXML);
            }
            catch (SocketException se)
            {
                throw se;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        protected void ValidateMs1Response()
        {
            if (_ms1Response == null)
                throw new Exception("MS1Response is null");

            // An absent ErrorInfo or a code of "0" counts as success; any other code throws. For
            // example, code 12 with description "Bad input" gives "Bad input ErrorCode: 12 Method:
            // ... Module: ...", where the module is that of the running subclass's type.
            if (_ms1Response.ResponseApiBody.ErrorInfo != null &&
               _ms1Response.ResponseApiBody.ErrorInfo.ErrorCode != "0")
            {
                string strError = _ms1Response.ResponseApiBody.ErrorInfo.ErrorDescription;
                strError += " ErrorCode: " + _ms1Response.ResponseApiBody.ErrorInfo.ErrorCode;
                strError += " Method: MS1ProxyServicebase.ValidateMs1Response";
                strError += " Module: " + this.GetType().Module.Name;
                throw new Exception(strError);
            }
        }

        protected void logMessages(ref string Message)
        {
        }
    }
}
