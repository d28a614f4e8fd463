/*
 * Holds a batch's piece count and postage total as returned by the meter's batch query; the
 * default constructor gives zero for both.
 */
namespace Telrino.Client.PostalMeter
{
    public class BatchStatus
    {
        public int Count { get; set; }

        public double Postage { get; set; }

        public BatchStatus()
        {
            Count = 0;
            Postage = 0.0;
        }

        public BatchStatus(int count, double postage)
        {
            Count = count;
            Postage = postage;
        }
    }
}
