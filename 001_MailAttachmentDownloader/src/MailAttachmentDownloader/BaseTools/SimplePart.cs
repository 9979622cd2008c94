using System;
using System.Collections.Generic;

namespace MailAttachmentDownloader.BaseTools
{
    /// <summary>
    /// Names one part of one message: the part a rule group has already matched.
    /// </summary>
    [Serializable]
    public class SimplePart
    {
        public string m_messageid;
        public string m_partNum;
    }

    /// <summary>
    /// What a run has done with each message so far.
    /// </summary>
    [Serializable]
    public class MessageProcessingState
    {
        /// <summary>
        /// Number of attachments saved, by message id.
        /// </summary>
        public Dictionary<string, int> SavedAttachments = new Dictionary<string, int>();
    }
}
