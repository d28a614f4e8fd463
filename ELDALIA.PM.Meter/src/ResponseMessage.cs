/*
 * Holds one parsed meter reply: its class, its response code and a payload value set by
 * CreateResponse.
 */
namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Summary description for ResponseMessage.
    /// </summary>
    internal class ResponseMessage
    {
        #region Private Fields
        private MessageClass messageClass;
        private MessageResponse messageResponse;
        private object value;
        #endregion

        #region Internal Constructors
        internal ResponseMessage(MessageClass messageClass, MessageResponse messageResponse)
        {
            this.MessageClass = messageClass;
            this.MessageResponse = messageResponse;
        }
        #endregion

        #region Properties
        public MessageClass MessageClass
        {
            get { return messageClass; }
            set { messageClass = value; }
        }

        public MessageResponse MessageResponse
        {
            get { return messageResponse; }
            set { messageResponse = value; }
        }

        /// <summary>
        /// The value's type follows the response code: a string for numeric, PCN and version
        /// replies, a string array for parameterization, and a Status for status replies.
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        #endregion
    }
}
