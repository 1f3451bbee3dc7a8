namespace ralrovan
{
    public struct MailHeader
    {
        public string strLink, strSubject;
        public byte[] byCRC32Segment;
    }
}
