/*
 * Extracts the wanted entries of a saved zip archive into the archive's own folder, optionally
 * keeping the folders stored in the archive. Each extracted file is then recorded as newly saved.
 * The child actions run on each file in archive order, followed by every rule when RunAllRules is
 * set. Wildcard patterns in FilesFilter decide which entries are wanted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using System.Reflection;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Extractions;

using MailAttachmentDownloader.BaseTools.Rules.Actions.Utils;

using MailAttachmentDownloader.ProcessMessages;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class UnzipFilesAction : DownloadAction
    {
        public new static readonly ILog loggerMain = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UnzipFilesAction()
            : base(DownloadActionType.UNZIP_FILES)
        {
        }

        /// <summary>
        /// When set, every extracted file also goes through all rules through the base class, after
        /// this action's children.
        /// </summary>
        private Boolean m_runAllRules;
        public Boolean RunAllRules
        {
            get { return m_runAllRules; }
            set { m_runAllRules = value; }
        }
        /// <summary>
        /// When set, the archive is deleted after extraction and before any child action runs.
        /// </summary>
        private Boolean m_deleteZipFile;
        public Boolean ShouldDeleteZipFile
        {
            get { return m_deleteZipFile; }
            set { m_deleteZipFile = value; }
        }

        private Boolean m_preserveDirStructure;
        public Boolean PreserveDirStructure
        {
            get { return m_preserveDirStructure; }
            set { m_preserveDirStructure = value; }
        }

        /// <summary>
        /// Wildcard patterns using * and ?, matched against entry file names without their folders.
        /// Blank entries are ignored.
        /// </summary>
        private String[] m_filesFilter;
        public String[] FilesFilter
        {
            get { return m_filesFilter; }
            set { m_filesFilter = value; }
        }

        public override string GetDisplayString()
        {
            return "Unzip Files"; //don't chage the string, will break everything
        }

        public override bool CanHaveChildren()
        {
            return true;
        }

        /// <summary>
        /// Extracts the files of the saved zip that the filter takes beside it, then runs the
        /// child actions (and, if set, all rules) on each.
        /// </summary>
        public override bool executeDownloadAction(Base session, String filename, String name, String messageid, String partNum, BaseState baseState, TransientState tState)
        {
            // Extracted files are written beside the archive.
            string folder = Path.GetDirectoryName(filename);
            var extracted = new List<string>();
            using (ZipFile zip = ZipFile.Read(filename))
            {
                foreach (ZipEntry entry in zip)
                {
                    // Directory entries are skipped; the folders that files need are created
                    // below.
                    if (entry.IsDirectory || !IsWanted(entry.FileName))
                    {
                        continue;
                    }
                    // For example, the entry docs/a.pdf goes to folder/docs/a.pdf with
                    // PreserveDirStructure, and to folder/a.pdf otherwise.
                    string target = Path.Combine(folder, PreserveDirStructure ? entry.FileName : Path.GetFileName(entry.FileName));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var output = File.Create(target))
                    {
                        entry.Extract(output);
                    }
                    extracted.Add(target);
                }
            }
            // The using block has closed the archive by this point, so the file can be deleted.
            if (ShouldDeleteZipFile)
            {
                File.Delete(filename);
            }
            // Files are registered and passed on only after the whole archive has been extracted
            // and, if set, deleted.
            foreach (string file in extracted)
            {
                tState.AddSavedFile(file, session.GetLocalDB());
                RunSubActions(session, file, Path.GetFileName(file), messageid, partNum, baseState, tState);
                if (RunAllRules)
                {
                    base.RunAllRules(session, file, Path.GetFileName(file), messageid, partNum, baseState, tState);
                }
            }
            return true;
        }

        /// <summary>
        /// With no filter every file is wanted; a filter entry is a name pattern such as *.pdf.
        /// </summary>
        private bool IsWanted(string entryName)
        {
            // With no filter, or a filter holding only blank entries, every file is wanted.
            if (FilesFilter == null || FilesFilter.All(string.IsNullOrWhiteSpace))
            {
                return true;
            }
            string fileName = Path.GetFileName(entryName);
            // Escape turns * and ? into \* and \?, which are then swapped for .* and a single dot.
            // So *.pdf becomes ^.*\.pdf$ and matches Report.PDF, since case is ignored, and a?.txt
            // matches ab.txt but not abc.txt.
            return FilesFilter.Where(f => !string.IsNullOrWhiteSpace(f)).Any(f =>
                System.Text.RegularExpressions.Regex.IsMatch(fileName, "^" + System.Text.RegularExpressions.Regex.Escape(f.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase));
        }
    }
}
