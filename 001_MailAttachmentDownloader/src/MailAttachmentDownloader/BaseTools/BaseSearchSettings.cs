/*
 * Holds serializable download settings and turns an attachment name plus message details into the
 * full path the attachment is saved to. GetFullyQualifiedFilename either fills a template through
 * FormatName or joins the fields listed in FilenameOrdering with one-letter prefixes, optionally
 * under mailbox and sender subfolders that it creates. If the path reaches 255 characters, it is
 * rebuilt after dropping the subject, then the sender, then all message details. The result is
 * then checked against regex exclusions loaded from a file, and a match yields null. Several
 * properties read and write through m_baseState, so until that state is attached they return null
 * or false and ignore writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MailAttachmentDownloaderApi;
using log4net;
using MailAttachmentDownloader.BaseTools.Folders;
using MailAttachmentDownloader.Utils;

namespace MailAttachmentDownloader.BaseTools
{
	[Serializable]
	public class BaseSearchSettings
	{
		public static readonly ILog logger = LogManager.GetLogger(typeof(BaseSearchSettings));

		private int RunCount;

		private bool SearchAll;

		public bool SearchInlinedAttachments = true;

		[Obsolete] public bool isGMail;

		public bool usesOAuthPassword;

		private int m_size;

		private string m_folder;

		private int m_maxConnections = 4;

		private ICollection<Fields> m_order = new List<Fields>();

		private bool m_createFolderForMailbox;

		private bool m_createFolderForFrom;

		private DownloadFileType m_downloadFileType;

		private string m_downloadFileTypeOther = String.Empty;

		private ICollection<string> m_downloadFileTypeOtherList = new List<string>();


		public BaseState m_baseState;

		/// <summary>
		/// Regex patterns, one per line of the file given to LoadExclusions; null when none are
		/// loaded or after ClearExclusions.
		/// </summary>
		private ArrayList m_exclusions;

		/// <summary>
		/// Defaults the file name order to sender then unique id, and the save folder to the
		/// current directory; if reading the current directory throws, the save folder stays null.
		/// </summary>
		public BaseSearchSettings()
		{
			m_order.Add(Fields.FROM);
			m_order.Add(Fields.ID);
			try
			{
				SaveAttachmentsInDirectory = Directory.GetCurrentDirectory();
			}
			catch (Exception)
			{
			}
		}

		public IFolder RootFolder
		{
			get
			{
				if (m_baseState != null)
				{
					return this.m_baseState.m_folders;
				}
				return null;
			}
		}
		/// <summary>
		/// Previews the naming scheme with fixed placeholder values, built like the default branch
		/// of GetFullyQualifiedFilename but without its one-letter prefixes. With the default order
		/// FROM, ID it gives From_Address_unique_identifier_domain.com__filename, where the double
		/// underscore is the ID text's trailing underscore plus the separator added before the file
		/// name.
		/// </summary>
		public string SampleName
		{
			get
			{
				string theName = String.Empty;
				const string fileName = "filename";


				string Domain = "domain.com";

				bool includesFilename = false;

				foreach (var item in FilenameOrdering)
				{
					if (theName != String.Empty)
					{
						theName += "_";
					}

					switch (item)
					{
						case Fields.DATE:
							theName += "2008-08-01";
							break;
						case Fields.ID:
							{
								theName = theName + "unique_identifier_" + Domain + "_";
								break;
							}
						case Fields.FROM:
							theName += "From_Address";
							break;
						case Fields.SUBJECT:
							theName += "Subject";
							break;
						case Fields.FILENAME:
							theName += Path.GetFileNameWithoutExtension(fileName);
							includesFilename = true;
							break;
						default:
							break;
					}
				}
				// Without a FILENAME field the whole attachment name is appended at the end; with
				// one, only the extension is still missing and is added here.
				if (!includesFilename)
				{
					theName = theName == String.Empty ? fileName : theName + "_" + fileName;
				}
				else
				{
					theName += Path.GetExtension(fileName);
				}
				// The folder prefixes show the mailbox first and then the sender, the same nesting
				// order GetFullyQualifiedFilename uses.
				string sampleFolderConvention = String.Empty;
				if (this.CreateFolderForMailbox)
				{
					sampleFolderConvention = "[mailbox]/";
				}
				if (this.CreateFolderForFrom)
				{
					sampleFolderConvention += "[from]/";
				}
				return sampleFolderConvention + theName;
			}
		}

		public bool SearchAllSetting { get { return SearchAll; } set { SearchAll = value; } }

		public int RunCountSetting { get { return RunCount; } set { RunCount = value; } }

		public bool OverwriteFilesSetting
		{
			get
			{
				return m_baseState != null && m_baseState.m_overwriteFiles;
			}
			set
			{
				if (m_baseState != null)
				{
                    m_baseState.m_overwriteFiles = value;
				}
			}
		}

		public int SizeGreaterThan { get { return this.m_size; } set { this.m_size = value; } }

		public int MaxConnections { get { return this.m_maxConnections; } set { this.m_maxConnections = value; } }

		public string SaveAttachmentsInDirectory { get { return this.m_folder; } set { this.m_folder = value; } }

		public ICollection<Fields> FilenameOrdering { get { return this.m_order; } set { this.m_order = value; } }

		public bool CreateFolderForMailbox { get { return this.m_createFolderForMailbox; } set { this.m_createFolderForMailbox = value; } }

		public bool CreateFolderForFrom { get { return this.m_createFolderForFrom; } set { this.m_createFolderForFrom = value; } }

		public DownloadFileType DownloadFilesOfType { get { return m_downloadFileType; } set { m_downloadFileType = value; } }

		public string DownloadFileTypeOther { get { return m_downloadFileTypeOther; } set { m_downloadFileTypeOther = value; } }

		public ICollection<string> DownloadFilesOfTypeOtherList { get { return m_downloadFileTypeOtherList; } set { m_downloadFileTypeOtherList = value; } }

		public string MoveToFolderOnSuccessfulDownload
		{
			get
			{
				if (m_baseState != null)
				{
					return this.m_baseState.m_moveToFolder;
				}
				return null;
			}
			set
			{
				if (m_baseState != null)
				{
					this.m_baseState.m_moveToFolder = value;
				}
			}
		}


		#region Exclusions needs to be in here so that it serializes out!

		/// <summary>
		/// True only when a file with at least one line has been loaded.
		/// </summary>
		public bool AreExclusionsLoaded()
		{
			if (m_exclusions != null && m_exclusions.Count > 0)
			{
				return true;
			}
			return false;
		}


		public void ClearExclusions()
		{
			m_exclusions = null;
		}

		/// <summary>
		/// Replaces any earlier patterns with every line of the file, blank lines included; a blank
		/// pattern matches every path, so it would exclude all attachments.
		/// </summary>
		public void LoadExclusions(string filename)
		{
			m_exclusions = new ArrayList();
			StreamReader sr = new StreamReader(filename);
			string line = String.Empty;
			while (line != null)
			{
				line = sr.ReadLine();
				if (line != null)
				{
					m_exclusions.Add(line);
				}
			}
			sr.Close();
			return;
		}
		#endregion
		/// <summary>
		/// Splits a MIME encoded word of the form =?charset?type?data?= into its three parts; for
		/// =?UTF-8?B?SGk=?= that is charset UTF-8, type B and data SGk=. Only type B is decoded,
		/// turning the base64 bytes into text with the named charset's decoder. Input not starting
		/// with =? comes back unchanged.
		/// </summary>
		private static string Convert(string raw)
		{
			if (raw.StartsWith("=?"))
			{
				int number = raw.Length;
				int pos = 2;
				raw = raw.Substring(pos);

				pos = raw.IndexOf("?");
				string charSet = raw.Substring(0, pos);
				raw = raw.Substring(pos + 1);

				pos = raw.IndexOf("?");
				string type = raw.Substring(0, pos);
				raw = raw.Substring(pos + 1);

				pos = raw.IndexOf("?=");
				string dataEmbedded = raw.Substring(0, pos);
				raw = raw.Substring(pos + 2);

				if (raw.Length != 0)
				{
					Console.WriteLine("Trailing characters:" + raw);
				}
				try
				{
					var decoder = Encoding.GetEncoding(charSet).GetDecoder();

					if (decoder != null)
					{
						if (type.ToUpperInvariant() == "B")
						{
							// The char buffer is sized at twice the whole encoded word's length;
							// charCount then trims it to the decoded text.
							char[] buffer = new char[number * 2];
							byte[] byteBuffer = System.Convert.FromBase64String(dataEmbedded);

							var charCount = decoder.GetChars(byteBuffer, 0, byteBuffer.Length, buffer, 0, true);

							string converted = new string(buffer, 0, charCount);
							return converted;
						}
						if ((type.ToUpperInvariant() == "Q"))
						{
							Console.WriteLine("Encoding not supported");
						}
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Could not decode mail name:" + e.Message);
					return raw;
				}

				return raw;
			}

			return raw;
		}

		/// <summary>
		/// Passes this instance's file type choice and extra type list to FileHelper, where the
		/// matching rules live.
		/// </summary>
		public string MatchFileTypeAndReturn(string name, string contentType)
		{
			return FileHelper.MatchFileTypeAndReturn(name, contentType, this.DownloadFilesOfType, this.DownloadFilesOfTypeOtherList);
		}

		/// <summary>
		/// Uses the save directory and no template, so the FilenameOrdering branch of the overload
		/// below is taken.
		/// </summary>
		public String GetFullyQualifiedFilename(BaseState state, TransientState tState
			, String name, string messageid, string partNum)
		{
			return GetFullyQualifiedFilename(state, tState, name, messageid, partNum, this.SaveAttachmentsInDirectory, null);
		}

		/// <summary>
		/// Fills the template with the cleaned attachment name and message details, cleans the
		/// result again as a path, and joins it under folderPath. A result of 255 characters or
		/// more is only logged here; the shortening retries happen in GetFullyQualifiedFilename.
		/// </summary>
		public static String FormatName(BaseState state, TransientState tState, String name, string originalName, string messageid, string partNum
			, String folderPath, String filenameConvention)
		{

			String pathName = filenameConvention;
			logger.Debug("NAME: " + name + " Output Format:" + filenameConvention + " Folder path:" + folderPath);

			name = FileHelper.MakeSaveable(name, true);
			logger.Debug("Makesaveable:" + name);


			pathName = TemplateHelper.ReplaceTemplate(pathName, name, originalName, messageid, partNum, tState, false, state);
			logger.Debug("INSPECT " + pathName);
			pathName = FileHelper.MakeSaveable(pathName, false);
			logger.Debug("Makesaveable:" + pathName);

			// A leading separator would make this part rooted, and Path.Combine would then discard
			// folderPath.
			if (pathName.Length > 0 && pathName[0] == Path.DirectorySeparatorChar)
			{
				pathName = pathName.Substring(1);
			}
			String ret = Path.Combine(folderPath, FileHelper.MakeSaveable(pathName, false));
			if (ret.Length >= 255)
			{
				logger.Error("Directory length greater than 255"
								+ " DIrectory: " + ret + ". NAME: " + name + " Output Format:" + filenameConvention + " Folderpath:" + folderPath);
			}

			logger.Debug("Full filename:" + ret);
			return ret;
		}

		/// <summary>
		/// With no tState, only the cleaned name is joined to folderPath and returned at once, with
		/// no length or exclusion check.
		/// </summary>
		public String GetFullyQualifiedFilename(BaseState state, TransientState tState, String name
			, string messageid, string partNum
			, String folderPath, String filenameConvention)
		{
			if (tState == null)
			{
				logger.Warn("GetFullyQualifiedFilename:tState is null");
				return Path.Combine(folderPath, FileHelper.MakeSaveable(name, true));
			}
			logger.Debug(
				"TransientState:" + tState.m_subject + " name:" + name + " id:" + messageid + " folderPath:" +
				folderPath + " namingConvention:" + filenameConvention);

			String ret;
			// The retries below start again from the folder given, not the one built here.
			String originalFolderPath = folderPath;

			// SUBJECTVALUEBAD is the marker the length retries below write into tState so a field
			// counts as unusable on the next pass; the sender uses the same marker.
			bool areFromValid = tState != null && tState.m_from != null && tState.m_from.Length > 0 && tState.m_from != "SUBJECTVALUEBAD";
			bool areDateValid = tState != null && tState.m_unprocessedDate != null && tState.m_unprocessedDate.Length > 0;
			bool isMbValid = state != null && state.m_currentFolder != null;
			bool areSubjectValid = tState != null && tState.m_subject != null && tState.m_subject.Length > 0 && tState.m_subject != "SUBJECTVALUEBAD";

			// A non-empty template takes precedence, and the mailbox and sender folder options
			// apply only in the other branch.
			if (filenameConvention != null && filenameConvention.Length > 0)
			{
				ret = FormatName(state, tState, name, null, messageid, partNum, folderPath, filenameConvention);
			}
			else
			{
				var theName = String.Empty;
				var fileName = FileHelper.MakeSaveable(name, true);
				bool includesFilename = false;

				foreach (var item in FilenameOrdering)
				{
					if (theName != String.Empty)
					{
						theName += "_";
					}

					switch (item)
					{
						case Fields.DATE:
							if (areDateValid)
							{
								theName = theName + "m" + tState.m_unprocessedDate + "_";
							}
							break;
						case Fields.ID:
							{
								theName = theName + "u" + TemplateHelper.ComposeUniqueId(messageid, partNum) + "_";
								break;
							}
						case Fields.FROM:
							if (areFromValid)
							{
								theName = theName + "f" + tState.m_from.Trim() + "_";
							}
							break;
						case Fields.SUBJECT:
							if (areSubjectValid)
							{
								theName = theName + "s" + tState.m_subject.Trim() + "_";
							}
							break;
						case Fields.FILENAME:
							theName += Path.GetFileNameWithoutExtension(fileName);
							includesFilename = true;
							break;
						default:
							break;
					}
				}
				if (!includesFilename)
				{
					theName = theName == String.Empty ? fileName : theName + "_" + fileName;
				}
				else
				{
					theName += Path.GetExtension(fileName);
				}
				theName = theName.Trim();
				theName = FileHelper.MakeSaveable(theName, true);
				// The mailbox's full path becomes nested subfolders once backslashes are turned
				// into the platform separator; if creating the folder fails, the base save
				// directory is used instead.
				if (isMbValid && CreateFolderForMailbox)
				{
					String currentFolder = state.m_currentFolder.GetFullPath();
					currentFolder = currentFolder.Replace(@"\", Path.DirectorySeparatorChar.ToString());
					try
					{
						folderPath = Path.Combine(folderPath
							, FileHelper.MakeSaveable(currentFolder, false));
					}
					catch (Exception eee)
					{
						logger.Error("Could not make mailbox part of the folderPath:" + currentFolder, eee);
						// A failure to build the mailbox path is passed to the caller, unlike the
						// sender case below, which only logs it.
						throw eee;
					}
					try
					{
						DirectoryUtils.CreateDirectoryForPath(folderPath, "Mailbox:");
					}
					catch (Exception e)
					{
						logger.Warn("Could not create directory:" + folderPath
							+ "Defaulting to:" + this.SaveAttachmentsInDirectory + ". Message:" + e.Message);
						folderPath = this.SaveAttachmentsInDirectory;
					}
				}
				// The sender folder nests under the mailbox folder when both apply; if creating it
				// fails, the path falls back to the base save directory, dropping the mailbox
				// level too.
				if (areFromValid && CreateFolderForFrom)
				{
					try
					{
						folderPath = Path.Combine(folderPath
							, FileHelper.MakeSaveable(tState.m_from, true));
					}
					catch (Exception e)
					{
						logger.Error("Could not make tState.from part of the folderPath:" + tState.m_from, e);
					}
					try
					{
						DirectoryUtils.CreateDirectoryForPath(folderPath, "From:");
					}
					catch (Exception)
					{
						folderPath = this.SaveAttachmentsInDirectory;
					}
				}

				// Same reason as in FormatName: a rooted part would make Path.Combine drop
				// folderPath.
				if (theName.Length > 0 && theName[0] == Path.DirectorySeparatorChar)
				{
					theName = theName.Substring(1);
				}
				ret = Path.Combine(folderPath, FileHelper.MakeSaveable(theName, false));
				logger.Debug("Full filename:" + ret);
			}

			// Retries restart from originalFolderPath and also change tState for the caller: first
			// the subject is marked unusable, then the sender, and then the call is repeated with
			// no tState, giving just folder plus name. Each retry turns off one condition, so
			// there are at most three further calls.
			if (ret.Length >= 255 && areSubjectValid)
			{
				logger.Warn("Directory length greater than 255 - probably a very long subject line, using default " + ret);
				tState.m_subject = "SUBJECTVALUEBAD";
				return GetFullyQualifiedFilename(state, tState, name, messageid, partNum
					, originalFolderPath, filenameConvention);
			}
			if (ret.Length >= 255 && areFromValid)
			{
				logger.Warn("Directory length greater than 255 - probably a very long from address, using default " + ret);
				tState.m_from = "SUBJECTVALUEBAD";
				return GetFullyQualifiedFilename(state, tState, name, messageid, partNum
					, originalFolderPath, filenameConvention);
			}
			if (ret.Length >= 255 && tState != null)
			{
				// This serves as a safety check, in case the directory did NOT use the subject or the from field
				logger.Error("Directory length greater than 255 " + ret);
				return GetFullyQualifiedFilename(state, null, name, messageid, partNum
					, originalFolderPath, filenameConvention);
			}
			// Each pattern is matched case-insensitively against the full path; any match returns
			// null, and a pattern that throws is skipped.
			if (AreExclusionsLoaded())
			{
				foreach (string re in m_exclusions)
				{
					try
					{
						if (System.Text.RegularExpressions.Regex.IsMatch(
							ret, re, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
						{
							return null;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			logger.Debug("RET:" + ret);

			logger.Debug("Got out!" + "TransientState:" + tState.m_subject + " name:" + name + " id:" + messageid + " folderPath:" + folderPath + " namingConvention:" + filenameConvention);
			return ret;
		}


	}
}
