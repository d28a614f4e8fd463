/*
 * Wraps one TCP client socket that, once connected, keeps an asynchronous read pending and raises
 * receivedDataEvent with each chunk decoded as UTF-16 text. connect uses a literal address
 * directly; otherwise it takes the first DNS entry of the wanted family. It then connects and arms
 * the first read. Each callback re-arms the next read into the same 10000-byte buffer, so reads
 * continue until the peer closes, the socket stops being connected, or an exception is caught in
 * the callback. SendReciveData writes one message and waits a bounded time for one reply on a
 * separate receive.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace msoneproxy
{
    internal sealed class ProxyAsyncConnection
    {
        private Socket _socClient;
        private string _mAddress;
        private int _mPort;
        private bool _isIPv6;
        /// <summary>
        /// Shared buffer for every background read. It is reused on each re-arm, so a chunk must be
        /// decoded before the next BeginReceive is issued.
        /// </summary>
        private byte[] _mReceived;
        /// <summary>
        /// genericSendReceiveData builds its own decoder per reply, so this decoder's state only
        /// ever holds bytes from the background reads.
        /// </summary>
        private Decoder _mDecoder = Encoding.Unicode.GetDecoder();
        AsyncCallback _asyncCallBackDelegate;
        IAsyncResult _mAsyncResult;
        public event dataReceivedDelegate receivedDataEvent;
        public delegate void dataReceivedDelegate(string Data);

        /// <summary>
        /// Hidden so that every connection is built with an address, a port and a family choice.
        /// </summary>
        private ProxyAsyncConnection() { }

        public ProxyAsyncConnection(string address, int port, bool isIPv6)
        {
            _mAddress = address;
            _mPort = port;
            _isIPv6 = isIPv6;
            _mReceived = new byte[10000];
            // Created once and reused for every BeginReceive, so each completed read lands in
            // receivedData.
            _asyncCallBackDelegate = new AsyncCallback(receivedData);
        }

        public void close()
        {
            CloseConnection();
        }

        /// <summary>
        /// Public entry to genericSendReceiveData; both catch blocks rethrow. receiveData is
        /// appended to, not replaced, so a caller should pass an empty string to get only the
        /// reply.
        /// </summary>
        public void SendReciveData(ref string datatoSend, ref string receiveData, int timeOutValue)
        {
            try
            {
                genericSendReceiveData(ref datatoSend, ref receiveData, timeOutValue);
            }
            catch (SocketException se)
            {
                throw se;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        public void connect()
        {
            try
            {
                IPAddress ipaddress = null;
                // A literal IPv4 or IPv6 address is used as is, and in that case the isIPv6 flag
                // is not consulted.
                if (!IPAddress.TryParse(_mAddress, out ipaddress))
                {
                    AddressFamily addressfamily = _isIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
                    IPHostEntry iphostentry = Dns.GetHostEntry(_mAddress);
                    foreach (IPAddress ipAddr in iphostentry.AddressList)
                    {
                        // Picks the first resolved address of the wanted family. If none matches,
                        // ipaddress stays null and the check below throws; for example, isIPv6
                        // false with a host that resolves only to IPv6 addresses gives Invalid
                        // Host Entry.
                        if (ipAddr.AddressFamily == addressfamily)
                        {
                            ipaddress = ipAddr;
                            break;
                        }
                    }
                }

                if (ipaddress == null)
                    throw new Exception("Invalid Host Entry");

                // The socket family follows the chosen address, so a parsed IPv6 literal gets an
                // IPv6 socket whatever isIPv6 says.
                _socClient = new Socket(ipaddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint endPoint = new IPEndPoint(ipaddress, _mPort);
                _socClient.Connect(endPoint);
                // The first read is armed only after Connect succeeds; without it receivedData
                // would never run.
                waitOnConnection();
            }
            catch (SocketException se)
            {
                // A socket created before a SocketException is closed before the rethrow. The
                // Invalid Host Entry exception is thrown before any socket exists and passes out
                // unchanged.
                if (_socClient != null)
                    _socClient.Close();
                throw se;
            }

        }

        private void CloseConnection()
        {
            try
            {
                // _socClient is only assigned in connect, so connect must have run before this.
                _socClient.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void waitOnConnection()
        {
            try
            {
                // Start listening to the data asynchronously
                _mAsyncResult = _socClient.BeginReceive(_mReceived, 0,
                                                 _mReceived.Length,
                                                 SocketFlags.None,
                                                 _asyncCallBackDelegate, null);

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for each completed read. Any exception here, including one
        /// from EndReceive, is swallowed by the outer catch and no new read is armed, which ends
        /// the loop silently.
        /// </summary>
        private void receivedData(IAsyncResult asyn)
        {
            try
            {
                // Set received count 0    
                int noOfBytes = 0;
                // When Connected is false, the callback returns without re-arming, so the read
                // loop stops.
                if (_socClient.Connected)
                {
                    // Retrieve number of bytes received          
                    noOfBytes = _socClient.EndReceive(asyn);
                    // No bytes means the remote side has closed the connection, so the socket is
                    // closed and the loop ends.
                    if (noOfBytes == 0)
                    {
                        _socClient.Close();
                        return;
                    }
                    // Sized noOfBytes + 1, which is more than UTF-16 can yield from these bytes
                    // plus one byte carried over from the previous read: 7 bytes with one carried
                    // byte give 4 chars into an 8-slot array.
                    char[] chars = new char[noOfBytes + 1];

                    // Encoding.Unicode is UTF-16 little-endian, so 20 received bytes decode to 10
                    // characters. The one decoder keeps a character split between two reads.
                    string data = new String(chars, 0, _mDecoder.GetChars(_mReceived, 0, noOfBytes, chars, 0));
                    // This throws if nobody has subscribed. A handler's exception is caught here, so
                    // the next read is still armed.
                    try
                    {
                        receivedDataEvent(data);
                    }
                    catch (Exception)
                    {
                    }

                    // Re-armed only after the handler returns, so chunks are delivered one at a
                    // time, in order, and the shared buffer is not overwritten while being
                    // decoded.
                    _mAsyncResult = _socClient.BeginReceive(_mReceived, 0,
                                        _mReceived.Length,
                                        SocketFlags.None,
                                        _asyncCallBackDelegate, null);
                }
            }
            catch (Exception)
            {
            }
        }

        private void genericSendReceiveData(ref string datatoSend, ref string receiveData, int timeOutValue)
        {
            try
            {
                // Sent as UTF-16 little-endian, matching the decoding on both receive paths.
                Byte[] byData = System.Text.Encoding.Unicode.GetBytes(datatoSend);
                _socClient.Send(byData);

                byte[] tmpBuffer = new byte[10000];
                // A one-shot receive with no callback, separate from the background loop; its wait
                // handle lets the wait be bounded below.
                IAsyncResult tmpIAsyncresult = _socClient.BeginReceive(tmpBuffer, 0, tmpBuffer.Length, SocketFlags.None, null, null);
                // Waits at most timeOutValue milliseconds. On a timeout the connection is closed
                // and the message names the value, so 5000 gives "Connection Timed Out after 5000
                // milliSeconds".
                if (tmpIAsyncresult.AsyncWaitHandle.WaitOne(timeOutValue, false))
                {
                    int noOfBytes = 0;
                    // Only this single completed receive, at most 10000 bytes, is decoded and
                    // appended per call.
                    noOfBytes = _socClient.EndReceive(tmpIAsyncresult);
                    char[] chars = new char[noOfBytes + 1];
                    Decoder d = Encoding.Unicode.GetDecoder();
                    string strReceivedData = new String(chars, 0, d.GetChars(tmpBuffer, 0, noOfBytes, chars, 0));
                    receiveData += strReceivedData;
                }
                else
                {
                    close();
                    throw new Exception("Connection Timed Out after " + timeOutValue.ToString() + " milliSeconds");
                }
            }
            catch (SocketException se)
            {
                throw se;
            }
            catch (ObjectDisposedException oe)
            {
                throw oe;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void LogMessage(string Message)
        {
        }

    }
}
