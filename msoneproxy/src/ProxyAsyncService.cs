/*
 * Turns the raw text chunks from one ProxyAsyncConnection into MS1ApiResponse envelopes and routes
 * each one by its content. open creates and connects the connection and subscribes receivedData.
 * Chunks are split at each "<?xml" declaration. A final piece that does not parse is stored and
 * joined to the next chunk, and each other piece goes to analyzeData. analyzeData raises
 * cmdChannelEvent or notifyEvent when the response data contains those tags; otherwise it
 * deserializes the data as AsynchMsg and raises receivedDataEvent. The open state is a static flag
 * shared by all instances.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Xml;

namespace msoneproxy
{
    public class ProxyAsyncService : ProxyService
    {
        public event dataReceivedDelegate receivedDataEvent;
        public event notifyChnDelegate notifyEvent;
        public event cmdChnDelegate cmdChannelEvent;

        public delegate void dataReceivedDelegate(AsynchMsg Data);
        public delegate void notifyChnDelegate(string notifyMsg);
        public delegate void cmdChnDelegate(string cmdChannelMsg);

        private ProxyAsyncConnection _asyncSocket;
        /// <summary>
        /// Static, so when one instance opens, the flag is true for all of them, and another
        /// instance's open then skips creating its own connection. Each constructor resets the flag
        /// to false.
        /// </summary>
        private static bool _connectedFlag = false;
        /// <summary>
        /// The split marker. Split removes it, so each piece gets the marker put back before
        /// parsing.
        /// </summary>
        private string[] _stringSpliter = new string[] { "<?xml" };
        /// <summary>
        /// Text of an unparsable last piece, stored without its "&lt;?xml" prefix until the rest of
        /// the envelope arrives.
        /// </summary>
        private string _partialcontent = "";
        private bool _hasPartialContent = false;

        private string _mAddress;
        private int _mAsyncPort;
        private bool _isIPv6;


        public ProxyAsyncService(string address, int port, bool isIPv6)
        {
            _connectedFlag = false;
            _mAddress = address;
            _mAsyncPort = port;
            _isIPv6 = isIPv6;
        }

        public bool socketOpenStatus
        {
            get { return _connectedFlag; }
        } 

        /// <summary>
        /// Does nothing while the flag is set and returns true. The handler is subscribed before
        /// connect because connect already arms the first read, and a read arriving with no
        /// subscriber is lost.
        /// </summary>
        public bool open()
        {
            try
            {
                if (!_connectedFlag)
                {
                    _asyncSocket = new ProxyAsyncConnection(_mAddress, _mAsyncPort,_isIPv6);
                    _asyncSocket.receivedDataEvent += new ProxyAsyncConnection.dataReceivedDelegate(receivedData);
                    _asyncSocket.connect();
                    // Set only after connect succeeds. If connect throws, the flag stays false,
                    // though _asyncSocket remains assigned.
                    _connectedFlag = true;
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return _connectedFlag;
        }

        /// <summary>
        /// Returns the flag after closing, so a successful close returns false.
        /// </summary>
        public bool close()
        {
            try
            {
                if (_connectedFlag)
                {
                    _asyncSocket.close();
                    _connectedFlag = false;
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return _connectedFlag;
        }

        /// <summary>
        /// A chunk that is one whole envelope, with no stored partial tail, is analysed as is.
        /// Otherwise each piece is rebuilt as "&lt;?xml" + piece. A stored partial tail is joined
        /// onto the first piece only.
        /// </summary>
        private void receivedData(string data)
        {

            // Example: the chunk "<?xml a?><x/><?xml b?><y/>" splits into " a?><x/>" and "
            // b?><y/>". RemoveEmptyEntries drops the empty piece before the first marker. Text
            // that precedes the first marker becomes a piece of its own.
            string[] finalData = data.Split(_stringSpliter, StringSplitOptions.RemoveEmptyEntries);

            // The closing-tag test keeps a lone partial envelope off this path; such a chunk falls
            // through to the parse check below.
            if (finalData.Length == 1 && !_hasPartialContent && data.Contains("</MS1ApiResponse>"))
            {
                analyzeData(ref data);
            }
            else
            {
                string newData;
                for (int index = 0; index < finalData.Length; index++)
                {
                    if (index == 0)
                    {
                        if (_hasPartialContent)
                        {
                            // The stored tail is used once and cleared. For example, stored "
                            // v?><R>" plus a first piece "</R>" rebuilds "<?xml v?><R></R>".
                            newData = "<?xml" + _partialcontent + finalData[index];
                            _hasPartialContent = false;
                            _partialcontent = "";
                        }
                        else
                        {
                            newData = "<?xml" + finalData[index];
                        }
                    }
                    else
                    {
                        newData = "<?xml" + finalData[index];
                    }

                    // If the last piece fails to parse, it is treated as incomplete and kept for
                    // the next chunk instead of being analysed.
                    if (index == finalData.Length - 1)
                    {
                        // Only the last piece is test-parsed, since only it can be cut off by the
                        // end of the chunk; every earlier piece is followed by another
                        // declaration.
                        XmlDocument xmlDocument = new XmlDocument();
                        // With no resolver, external DTDs or entities named in the received text
                        // are not fetched.
                        xmlDocument.XmlResolver = null;
                        try
                        {
                            xmlDocument.LoadXml(newData);
                        }
                        catch
                        {
                            _hasPartialContent = true;
                            // Removes the five-character "<?xml" prefix so that the next call adds
                            // it back exactly once. The break skips analysing this piece.
                            _partialcontent = newData.Substring(_stringSpliter[0].Length);
                            break;
                        }
                    }

                    // If analyzeData throws, the exception leaves the loop, so later pieces of
                    // this chunk are not analysed. The exception then reaches
                    // ProxyAsyncConnection, whose catch around the event call swallows it.
                    analyzeData(ref newData);
                }
            }
        }

        /// <summary>
        /// Routes by substring tests on the response data's OuterXml: the command tag is checked
        /// before the notify tag, and anything else must deserialize as AsynchMsg. A missing body,
        /// ApiResponse or ResponseData throws here, and that exception is rethrown.
        /// </summary>
        private void analyzeData(ref string stringMessage)
        {
            MS1ApiResponse response = null;
            try
            {
                System.IO.StringReader stringReader = null;
                System.Xml.XmlTextReader xmlReader = null;

                response = ProxySerializer.fromXML<MS1ApiResponse>(ref stringMessage);
                if (response.ResponseApiBody.ApiResponse.ResponseData.OuterXml.Contains("<cmdChannel>"))
                {
                    // With no subscriber the message is dropped; it is not passed on to the
                    // AsynchMsg path.
                    if (cmdChannelEvent != null)
                        cmdChannelEvent(response.ResponseApiBody.ApiResponse.ResponseData.OuterXml);
                    return;
                }
                if (response.ResponseApiBody.ApiResponse.ResponseData.OuterXml.Contains("<notifyChannel>"))
                {
                    if (notifyEvent != null)
                        notifyEvent(response.ResponseApiBody.ApiResponse.ResponseData.OuterXml);
                    return;
                }

                try
                {
                    System.Xml.Serialization.XmlSerializer asynchMsgSerializer = new System.Xml.Serialization.XmlSerializer(typeof(AsynchMsg));
                    stringReader = new System.IO.StringReader(response.ResponseApiBody.ApiResponse.ResponseData.OuterXml);
                    xmlReader = new System.Xml.XmlTextReader(stringReader);
                    xmlReader.XmlResolver = null;
                    AsynchMsg Data = (AsynchMsg)
                        asynchMsgSerializer.Deserialize(xmlReader);
                    // This event is raised with no null check, so a subscriber must be attached
                    // before data arrives; otherwise the call throws and the message is lost.
                    receivedDataEvent(Data);
                }
                catch (XmlException xe)
                {
                    throw xe;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Both readers are closed even when deserialization or the handler throws.
                    if (stringReader != null) stringReader.Close();
                    if (xmlReader != null) xmlReader.Close();
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

    }
}
