namespace Alredor.Utils.Imap
{
    /// <summary>
    /// Fixed words of the IMAP protocol and of host:port text.
    /// </summary>
    public static class Locale
    {
        public const string kPORTSEP_COLON = ":";
        public const string STORAGE = "STORAGE";
    }
}
