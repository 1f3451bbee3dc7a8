namespace ralrovan
{
    /// <summary>
    /// Zadanie wysyłania; hc zbiera linki pliku.
    /// </summary>
    public class Task
    {
        public class HashCodes
        {
            public string HashCodeClear = "", EditPassword = "";
        }

        public HashCodes hc = new HashCodes();
    }
}
