namespace ralrovan
{
    /// <summary>
    /// Baza klientów usług z linkami HTTP.
    /// </summary>
    public abstract class HttpLinks : MailClient
    {
    }
}
