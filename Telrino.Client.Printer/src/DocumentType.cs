namespace Telrino.Client.Printer
{
    /// <summary>
    /// Document type ids as stored in the configuration; None marks settings not tied to a type.
    /// </summary>
    public enum DocumentType
    {
        None = 0
    }
}
