using MailAttachmentDownloader.Properties;
using MailAttachmentDownloaderApi;
using System;
using System.IO;

namespace MailAttachmentDownloader.BaseTools.MimeTools
{
    /// <summary>
    /// Reads mail server responses from a shared reader and keeps a running byte count so progress
    /// can be reported while a message downloads.
    /// </summary>
    public class StreamProcessing {
        public delegate void StatusUpdate(BaseEvent imapEvent);
        public StatusUpdate m_statsUpdater;
        // Size of message being processed
        protected int m_size;
        // Size last time status was rendered
        protected int m_lastRenderedSize;

        protected System.IO.StreamReader pop3StreamReader;

        /// <summary>
        /// The reader is not owned here; whoever created it decides when it is closed.
        /// </summary>
        public StreamProcessing(StreamReader reader)
        {
            pop3StreamReader = reader;
        }

        /// <summary>
        /// Updates the GUI on how much progress has been done reading from the stream.
        /// </summary>
        protected void UpdateStatus(BaseEvent imapEvent)
        {
            // Progress reporting is optional; with no subscriber the update is dropped.
            if (m_statsUpdater != null)
            {
                m_statsUpdater(imapEvent);
            }
        }

	    /// <summary>
	    /// Returns true only for a non-empty line starting with '+', the positive status marker; an
	    /// empty line returns false.
	    /// </summary>
	    public bool readSingleLine(out string response)
	    {
		    response = null;

		    try
		    {
				response = pop3StreamReader.ReadLine();
		    }
		    catch (Exception e)
		    {
			    string errorMessage = e.Message;
		    }

		    // A null line means the stream ended, so this throws rather than returning a status.
		    if (response == null)
		    {
				throw new Exception("The server did not response, got null, check the SSL port was used");
		    }

		    // Only the visible characters are subtracted here; the stripped line terminator is not
		    // counted.
		    m_size -= response.Length;
		    return response.Length > 0 && response[0] == '+';
	    }

	    /// <summary>
	    /// Reads a single line from the incoming buffer.
	    /// This method will only return when a single line has been read,
	    /// meaning that all responses from the mail server is done a line at a time!
	    /// </summary>
	    /// <param name="response">The result will be put here.
	    /// The result is equal to the line read minus the line termination ( \r\n or \n )</param>
	    public int readLine(out string response, out MemoryStream memstream)
	    {
		    // Record in memstream as we go.
		    bool reading = false;
		    // The return value is the number of characters consumed, measured as the drop in
		    // m_size from this point.
		    int lengthAtStart = m_size;
		    response = string.Empty;

		    memstream = new MemoryStream();

		    while (reading == false)
		    {
			    // Note that Read() only reads one character NOT an entire buffer.
			    // http://msdn.microsoft.com/en-us/library/system.io.streamreader.read.aspx
			    int rawByte = pop3StreamReader.Read();

			    // Stream is done! We return -1 and flags EOL (end of line)
			    if (rawByte <= 0)
			    {
				    reading = true;
				    return -1;
			    }

			    // Record data into memory
			    if (memstream != null)
			    {
				    memstream.WriteByte((byte)rawByte);
			    }

			    char curChar = (char) rawByte;
			    m_size--;

			    // For reading all single line responses we need to read until we find a \n in the received
			    // bytes.
			    if (curChar == '\n')
			    {
				    reading = true;
				    continue;
			    }

			    // A lone '\r' also ends the line; a following '\n' is consumed only when present,
			    // so "\r\n" counts as 2 and a bare "\r" as 1.
			    if (curChar == '\r')
			    {
				    // IMAP servers use \r\n as a line break and
				    // POP3 messages generally are \r\n and not just \n,
				    // so peek at the next character, which is expected to be \n,
				    // and consume and record it if it is
				    rawByte = pop3StreamReader.Peek();
				    if (rawByte != -1 && (char) rawByte == '\n')
				    {
					    if (memstream != null)
					    {
						    memstream.WriteByte((byte) rawByte);
					    }
					    pop3StreamReader.Read();
					    m_size--;
				    }

				    reading = true;
				    continue;
			    }

			    curChar = (char) rawByte;
			    response += curChar;
		    }

		    // For "+OK\r\n" this returns 5 while the response holds "+OK".
		    return lengthAtStart - m_size;
	    }

	    public bool readMultiLine(out string response)
	    {
		    MemoryStream temp;
		    return readMultiLine(out response, out temp);
	    }

	    public bool readMultiLine(out string response, out MemoryStream memstream)
	    {
		    response = null;

		    // Read a line and flag out EOL (end of line)
		    if (readLine(out response, out memstream) == -1)
		    {
			    // End of stream ends a multi-line read just as the "." terminator does.
			    return false;
		    }

		    // Progress is only reported while bytes remain, and at most once per 5000 bytes
		    // consumed; e.g. from 20000 the next update comes once m_size falls below 15000.
		    if (m_size > 0) // A quick check to prevent "Value must be positive exception" errors if m_size happens to be less than 1
		    {
			    if (m_lastRenderedSize - m_size > 5000)
			    {
				    UpdateStatus(
					    new BaseEvent(
						    ProcessMailEventType.Network,
						    Language.dowloadingStatus + m_size + Language.messageSizeBytes,
						    true));
				    m_lastRenderedSize = m_size;
			    }
		    }

		    if (response.Length > 0)
		    {
			    char curChar = response[0];
			    // A leading dot (.) is meant for message separation - so we remove it
			    if (curChar == '.')
			    {
				    // A line holding only "." ends the multi-line response; a longer line starting
				    // with '.' has the leading dot removed, so "..x" becomes ".x".
				    if (response == ".")
				    {
					    return false;
				    }
				    response = response.Substring(1, response.Length - 1);
			    }
		    }

		    return true;
	    }

	    /// <summary>
	    /// This method is a modified copy of readLine()
	    /// instead of reading character per character, it reads
	    /// lines at a time. It is suggested to be used to improve CPU speed.
	    /// </summary>
	    protected bool readMultiLine2(out string response)
	    {
		    response = null;

		    // Unlike readLine, this loses the exact terminator, so m_size is adjusted by assuming
		    // two bytes per line.
		    response = pop3StreamReader.ReadLine();

		    if (response == null)
		    {
			    throw new Exception("The server did not response, got null, check the SSL port was used");
		    }

		    if (m_size > 0) // A quick check to prevent "Value must be positive exception" errors if m_size happens to be less than 1
		    {
			    if (m_lastRenderedSize - m_size > 5000)
			    {
				    UpdateStatus(new BaseEvent(ProcessMailEventType.Network, Language.dowloadingStatus + m_size + Language.messageSizeBytes, true));
				    m_lastRenderedSize = m_size;
			    }
			    // Note: The \r\n that the .ReadLine() does not preserve adds 2 bytes to the sum.
			    m_size -= response.Length + 2;
		    }

		    if (response.Length > 0)
		    {
			    char curChar = response[0];
			    // A leading dot (.) is meant for message separation - so we remove it
			    if (curChar == '.')
			    {
				    if (response == ".")
				    {
					    return false;
				    }
				    response = response.Substring(1, response.Length - 1);
			    }
		    }

		    return true;
	    }
    }
}
