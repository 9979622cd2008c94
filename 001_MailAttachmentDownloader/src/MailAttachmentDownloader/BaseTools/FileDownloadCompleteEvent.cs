/*
 * Builds a download-complete event that carries, besides the event type, status and file name
 * handed to the base, the sender, recipients, copy list, subject, date and ID of a message taken
 * from a TransientState. The constructor copies these once, so later changes to the state do not
 * reach the event. A null state leaves every one of these properties at its default.
 */
using System;
using MailAttachmentDownloaderApi;

namespace MailAttachmentDownloader.BaseTools
{
    [Serializable]
    public class FileDownloadCompleteEvent : BaseEvent, IProcessMailDownloadCompleteEvent
    {
        public FileDownloadCompleteEvent(ProcessMailEventType eventType, string status, string filename
            , TransientState tState)
            : base(eventType, status, filename)
        {
            if (tState != null)
            {
                processTState(tState);
            }
        }

        /// <summary>
        /// Each null string in the state becomes an empty string, so From, To, CC, Subject and
        /// UnprocessedTimestamp are never null after this runs. ID gets no such substitution and
        /// may still be null.
        /// </summary>
        private void processTState(TransientState tState)
        {
            if (tState.m_from != null)
            {
                this.From = tState.m_from;
            }
            else
            {
                this.From = String.Empty;
            }

            if (tState.m_to != null)
            {
                this.To = tState.m_to;
            }
            else
            {
                this.To = String.Empty;
            }

            if (tState.m_cc != null)
            {
                this.CC = tState.m_cc;
            }
            else
            {
                this.CC = String.Empty;
            }

            // Reads m_unprocessedSubject rather than m_subject, and m_unprocessedDate for the raw
            // date text.
            if (tState.m_unprocessedSubject != null)
            {
                this.Subject = tState.m_unprocessedSubject;
            }
            else
            {
                this.Subject = String.Empty;
            }

            this.Timestamp = tState.m_dateTime;
            if (tState.m_unprocessedDate != null)
            {
                this.UnprocessedTimestamp = tState.m_unprocessedDate;
            }
            else
            {
                this.UnprocessedTimestamp = String.Empty;
            }

            this.ID = tState.m_id;
        }

        public string From
        {
            get;
            set;
        }

        public string To
        {
            get;
            set;
        }

        public string CC
        {
            get;
            set;
        }

        public string Subject
        {
            get;
            set;
        }

        public DateTime Timestamp
        {
            get;
            set;
        }

        public string UnprocessedTimestamp
        {
            get;
            set;
        }

        public string ID
        {
            get;
            set;
        }

        /// <summary>
        /// This class never fills it from the state, so it stays null until other code sets it.
        /// </summary>
        public string postDownloadActionErrors { get; set; }
    }
}
