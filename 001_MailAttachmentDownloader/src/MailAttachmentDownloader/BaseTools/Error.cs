using System;

namespace MailAttachmentDownloader.BaseTools
{
	/// <summary>
	/// This class contains the details of the Errors that is thrown by the Worker thread
	/// </summary>
	[Serializable]
	public class Error
	{
		public Error()
		{
			this.TimeStamp = DateTime.Now;
		}

		public Error(string Message) : this()
		{
			this.Message = Message;
		}

		/// <summary>
		/// ex must not be null, because ex.Message is read before the body runs.
		/// </summary>
		public Error(Exception ex) : this(ex.Message)
		{
			this.StackTrace = ex.StackTrace;
		}
		/// <summary>
		/// Time when the Error occured.
		/// </summary>
		public DateTime TimeStamp { get; set; }

		/// <summary>
		/// The Error message
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// The StackTrace of the Exception
		/// </summary>
		public string StackTrace { get; set; }

		public override string ToString()
		{
			// Joined with no separator; a null StackTrace adds nothing.
			return this.Message + this.StackTrace;
		}
	}
}
