/*
 * Signals a meter failure and carries two flags: whether the operation may be retried and whether
 * the meter is discrepant. Both flags stay false unless a constructor or the setters set them.
 */
using System;


namespace Telrino.Client.PostalMeter
{
    public sealed class MeterException : Exception
    {
        #region Constructors

        public MeterException()
            : base()
        {
        }

        public MeterException( string message )
            : base( message )
        {
        }

        public MeterException( string message, bool retryable )
            : base( message )
        {
            Retryable = retryable;
        }

        /// <summary>
        /// Only this constructor sets Discrepant.
        /// </summary>
        public MeterException( string message, bool retryable, bool discrepant )
            : base( message )
        {
            Retryable = retryable;
            Discrepant = discrepant;
        }

        #endregion

        public bool Retryable { get; set; }

        public bool Discrepant { get; set; }
    }
}
