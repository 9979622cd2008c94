/*
 * Carries one status update from a mail session: event type, status text, an optional file or
 * folder path with size, and a transient flag. Each constructor sets a subset of these, and
 * anything it does not set keeps its field default. IsFatalError and IsNonFatalError classify an
 * event only by its type. BaseProcessEvent adds message-progress counters under the PROCESS_STATS
 * type. Base.createFile builds EXCEPTION_ON_CREATE_FILE events that carry the file name, and
 * Base.UpdateStatus drops any event whose path starts with the local database base path.
 */
using System;
using MailAttachmentDownloaderApi;

namespace MailAttachmentDownloader.BaseTools
{
	/// <summary>
	/// Stores the Imap Event.
	/// </summary>
	[Serializable]
	public class BaseEvent : IProcessMailEvent
	{
        /// <summary>
        /// The only input to the fatal and non-fatal classification below.
        /// </summary>
        private ProcessMailEventType m_eventType = ProcessMailEventType.OTHER;
        private bool m_transient = false;
        /// <summary>
        /// A constructor can overwrite this with null.
        /// </summary>
        private string m_status = string.Empty;
        public bool m_handled;
        /// <summary>
        /// Null unless set by the three- or four-argument constructor or the setter.
        /// Base.UpdateStatus prefix-matches it against the local database path.
        /// </summary>
        private string m_filename = null;
        /// <summary>
        /// Stays 0 unless the four-argument constructor sets it.
        /// </summary>
        public int m_size;

        public BaseEvent(ProcessMailEventType eventType, string status )
		{
			this.m_eventType = eventType;
			this.m_status = status;
		}

		public BaseEvent( ProcessMailEventType eventType, string status, String filename )
		{
			this.m_eventType = eventType;
			this.m_status = status;
			this.m_filename = filename;
		}

		public BaseEvent( ProcessMailEventType eventType, string status, String filename, int size )
		{
			this.m_eventType = eventType;
			this.m_status = status;
			this.m_filename = filename;
			this.m_size = size;
        }

        /// <summary>
        /// The only constructor that sets the transient flag.
        /// </summary>
        public BaseEvent(ProcessMailEventType eventType, string status, bool transient)
        {
            this.m_transient = transient;
            this.m_eventType = eventType;
            this.m_status = status;
        }

        /// <summary>
        /// Get/Set the event type.
        /// </summary>
        public ProcessMailEventType EventType
        {
            get
            {
                return m_eventType;
            }
            set
            {
                this.m_eventType = value;
            }
        }

	    /// <summary>
	    /// Get/Set the status string.
	    /// </summary>
	    public String StatusString
	    {
	        get
	        {
	            return m_status;
	        }
	        set
	        {
	            this.m_status = value;
	        }
	    }

	    /// <summary>
	    /// Get/Set the transient status of the event.
	    /// </summary>
	    public bool IsTransient
	    {
	        get
	        {
	            return m_transient;
	        }
	        set
	        {
	            this.m_transient = value;
	        }
	    }

		/// <summary>
		/// Get/Set a filename.
		/// Or a Folder.
		/// </summary>
		public String FilenameOrFolder
		{
			get
			{
				return m_filename;
			}
			set
			{
				this.m_filename = value;
			}
		}

		/// <summary>
		/// Decide if the event is a fatal error.
		/// </summary>
		/// <returns></returns>
		public bool IsFatalError()
		{
			// Connect failures, logon failures and a missing drive count as fatal.
			return EventType == ProcessMailEventType.EXCEPTION_ON_CONNECT || EventType == ProcessMailEventType.EXCEPTION_ON_LOGON || EventType == ProcessMailEventType.DRIVE_NO_LONGER_EXISTS;
		}

		/// <summary>
		/// Decide if the event is a non fatal error.
		/// </summary>
		/// <returns></returns>
		public bool IsNonFatalError()
		{
			// This set does not overlap the fatal set. A type in neither set, such as
			// PROCESS_STATS, gives false from both checks.
			return EventType == ProcessMailEventType.EXCEPTION_ON_GET_NEXT_FOLLOWING_UID || EventType == ProcessMailEventType.EXCEPTION_ON_CREATE_FILE || EventType == ProcessMailEventType.OTHER;
		}
	}

    public class BaseProcessEvent : BaseEvent, IProcessSearchResultEvent
    {
        /// <summary>
        /// -1 means the count has not been set yet, and the same holds for the total.
        /// </summary>
        private int m_messageNumberBeingProcessed = -1;
        private int m_totalMessages = -1;
        public bool m_isThrottled = false;

        /// <summary>
        /// PROCESS_STATS is in neither error set, so a progress event is never classed as an error.
        /// </summary>
        public BaseProcessEvent() :
            base(ProcessMailEventType.PROCESS_STATS, string.Empty)
        {}

        public int MessageNumberBeingProcessed
        {
            get
            {
                return this.m_messageNumberBeingProcessed;
            }
            set
            {
                this.m_messageNumberBeingProcessed = value;
            }
        }

        public int TotalNumberOfMessages
        {
            get
            {
                return this.m_totalMessages;
            }
            set
            {
                this.m_totalMessages = value;
            }
        }
    }
}
