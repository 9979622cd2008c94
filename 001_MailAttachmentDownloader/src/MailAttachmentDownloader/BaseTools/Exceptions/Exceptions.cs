/*
 * Defines exception types that wrap another exception, reusing its message and keeping it as the
 * inner exception. SelectFolderException derives from SearchException, so handlers catching search
 * failures also receive it.
 */
using MailAttachmentDownloaderApi;
using System;

namespace MailAttachmentDownloader.BaseTools.Exceptions
{
	public class MADExceptionBase : Exception
	{
		public MADExceptionBase(Exception e) : base(e.Message, e)
		{
		}     
	}

	public class LogonLogoffException : MADExceptionBase
	{
		public LogonLogoffException(Exception e):base(e)
		{
		}

	}

	public class ListFoldersException : MADExceptionBase
	{
		public ListFoldersException(Exception e):base(e)
		{
		}
	}

	public class SearchException: MADExceptionBase
	{
		public SearchException(Exception e) : base(e)
		{
		}
	}

	public class SelectFolderException:SearchException
	{
		public SelectFolderException(Exception e):base(e)
		{
		}
	}

	
}
