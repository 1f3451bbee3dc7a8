namespace ralrovan
{
    public static class Logger
    {
        public static void Add(string text)
        {
            System.Diagnostics.Trace.WriteLine(text);
        }
    }
}
