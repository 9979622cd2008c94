namespace MailAttachmentDownloader.Utils
{
    /// <summary>
    /// Holds a setting's text, set once and read back.
    /// </summary>
    public struct ProtectedString
    {
        private string m_representation;

        public void SetRepresentation(string representation)
        {
            m_representation = representation;
        }

        public string Reveal()
        {
            return m_representation;
        }
    }
}
