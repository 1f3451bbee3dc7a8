namespace ralrovan
{
    /// <summary>
    /// Plik na tym serwerze nie jest już dostępny.
    /// </summary>
    public class DisableMirrorException : System.Exception
    {
        public DisableMirrorException(string message) : base(message)
        {
        }
    }
}
