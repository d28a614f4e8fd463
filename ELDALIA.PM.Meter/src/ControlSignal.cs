namespace ELDALIA.PM.Meter
{
    /// <summary>
    /// Defines a Mercury USB connection control signal.
    /// </summary>
    enum ControlSignal : byte
    {
        /// <summary>
        /// Start of transmission
        /// </summary>
        STX = 0x02,
        /// <summary>
        /// End of transmission
        /// </summary>
        ETX = 0x03,
        /// <summary>
        /// Acknowledgement
        /// </summary>
        ACK = 0x06,
        /// <summary>
        /// Bad packet
        /// </summary>
        NAK = 0x15,
        /// <summary>
        /// For DLE stuffing, prefix characters əTXə and əETXə with DLE
        /// </summary>
        DLE = 0x10,
        /// <summary>
        /// Synchronous idle
        /// </summary>
        SYN = 0x16
    }
}
