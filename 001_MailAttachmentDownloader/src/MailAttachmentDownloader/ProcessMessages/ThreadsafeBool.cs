/*
 * A boolean flag whose reads and writes all take the same lock, so a value set on one thread, such
 * as a cancel request, is seen by threads that check it.
 */
namespace MailAttachmentDownloader.ProcessMessages
{
    public class ThreadsafeBool
    {
        private bool m_value = false;
        public object m_lockObject = new object();

        public ThreadsafeBool()
        {

        }

        public bool IsSet()
        {
            lock (m_lockObject)
            {
                return m_value;
            }
        }

        public void Reset()
        {
            lock (m_lockObject)
            {
                m_value = false;
            }
        }

        public void Set()
        {
            lock (m_lockObject)
            {
                m_value = true;
            }
        }
    }
}
