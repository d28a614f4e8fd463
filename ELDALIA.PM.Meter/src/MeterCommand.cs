/*
 * A BaseCommand preset with a message class and header; payload, timeout and attempt limit keep
 * the base defaults until CreateCommand changes them.
 */
namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Summary description for MeterCommand.
    /// </summary>
    internal class MeterCommand : BaseCommand
    {
        #region Internal Constructors
        internal MeterCommand(MessageClass messageClass, MessageHeader messageHeader, Transceiver transceiver)
            :
            base(transceiver)
        {
            this.MessageClass = messageClass;
            this.MessageHeader = messageHeader;
        }
        #endregion
    }
}
