/*
 * Keeps a capped, in-memory text log. Every entry is stamped with the current time and ends in a
 * newline. Most entry methods add text only when Enabled is set, but exception entries are always
 * kept. The buffer is trimmed from the front once it passes MaxSize. ToString returns everything
 * buffered and empties the buffer.
 */
using System.Text;
using System;
using System.Net;

namespace HubCapp.API
{
    internal class Logger
    {
        private string _name = string.Empty;
        private StringBuilder _stringBuilder = new StringBuilder();
        /// <summary>
        /// The lock is static, so appends and drains are serialized across all Logger instances,
        /// although each instance has its own buffer.
        /// </summary>
        private static readonly object _syncObject = new object();

        private Logger() { }

        public Logger(string name)
        {
            _name = name;
        }

        public void SubscriptionResponse(string channel, string method, string data)
        {
            Write(string.Format("REC: {0},{1},{2}", channel, method, data), Enabled);
        }

        public void SubscriptionError(string channel, string data)
        {
            Write(string.Format("ERR: {0},{1}", channel, data), Enabled);
        }

        public void Debugging(string data)
        {
            Write(string.Format("DBG: {0}", data), Enabled);
        }

        public void HandShakeTimeout()
        {
            // The handshake message carries its own timestamp in addition to the one every entry
            // gets.
            Write(string.Format("OUT,{0},HandShake timeout", DateTime.Now));
        }

        public void Write(string message)
        {
            Write(message, this.Enabled);
        }

        public void WriteEvent(string message, LogEventType eventType)
        {
            // The event type appears by its enum name, for example "Error", with the message on
            // the next line.
            Write(string.Format("{0}\n{1}", eventType, message), this.Enabled);
        }

        public void Write(Exception ex)
        {
            // Exceptions are recorded even when Enabled is false.
            Write(ex.ToString(), true);
        }

        internal void Write(HubCappWebRequest request, string postData, string responseData = null)
        {
            // Enabled is checked before formatting, so a disabled logger builds no string. A null
            // response prints as "Response=''".
            if (this.Enabled)
            {
                var requestData = string.Format("{0}; PostData='{1}' Response='{2}'", request.RequestUri, postData, responseData);
                Write(requestData);
            }
        }

        internal void Write(WebRequest request, string postData, string responseData = null)
        {
            if (this.Enabled)
            {
                var requestData = string.Format("{0}; PostData='{1}' Response='{2}'", request.RequestUri, postData, responseData);
                Write(requestData);
            }
        }

        private void Write(string data, bool enabled = true)
        {
            if (enabled)
            {
                lock (_syncObject)
                {
                    _stringBuilder.AppendFormat("{0}: {1}", DateTime.Now, data);
                    _stringBuilder.AppendLine();

                    // Remove from the beginning if the string is greater than MaxSize
                    if (_stringBuilder.Length > MaxSize)
                    {
                        // With MaxSize 102400, a buffer of 102450 characters loses its first 50.
                        // The cut counts characters, so it can split the oldest entry partway.
                        var removeLength = _stringBuilder.Length - MaxSize;
                        _stringBuilder.Remove(0, removeLength);
                    }
                }
            }
        }

        public static void Write(Exception ex, string name)
        {
            var logger = new Logger(name);
            logger.Write(ex);
        }

        /// <summary>
        /// Defaults to false, so only exception entries are recorded until a caller turns it on.
        /// </summary>
        public bool Enabled { get; set; }

        public int MaxSize
        {
            // The cap is 102,400 characters of buffered text.
            get { return 1024 * 100; }
        }

        public override string ToString()
        {
            // Reading empties the buffer, so a second call returns only what was written in
            // between.
            lock (_syncObject)
            {
                var debugString = _stringBuilder.ToString();
                _stringBuilder.Clear();
                return debugString;
            }
        }
    }
}
