using log4net;
using MailAttachmentDownloaderApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MailAttachmentDownloader.BaseTools.Folders
{
    [Serializable]
    public class Folder : IFolder
    {
        public const string FOLDER = "Folder: ";
        public const string FOLDER_SEPARATOR = "/";

        private string m_folderName;
        private bool m_invalidatedKeysList = false;
        private List<string> m_keys = null;


        //may or may not be relative with respect to the mailbox
        private string m_folderPath = string.Empty;

        //Hack added for faster sharepoint downloads - store the folder attributes given
        //by the main site for the future
        private bool m_checked = false;
        private bool m_noSelect = false;
        private string m_uniqueId = null;
        private long m_greatestUID = 0;
        private long m_newGreatestUID = 0;
        public SortedList<string, long> m_list = null;
        public SortedList<string, long> m_newList = null;
        //end hack for stored attributes

        private Folder m_nextLinkedFolder = null;

        private string m_mailbox = null;

        //represents a folder in an email extraction account
        private Dictionary<string, Folder> m_folders = new Dictionary<string, Folder>();

        private static readonly ILog logger = LogManager.GetLogger(typeof(Folder));

        public Folder(string folderName, string folderPath)
        {
            m_folderName = folderName;
            m_folderPath = folderPath;
        }

        //for mark and sweep, flag that can be turned on or off to denote that a folder is to be deleted
        public bool m_markedForDeletion = false;

        public bool Selected
        {
            get { return m_checked; }
            set { m_checked = value; }
        }

        public bool NoSelect
        {
            get { return m_noSelect; }
            set { m_noSelect = value; }
        }

        public string UniqueID
        {
            get { return m_uniqueId; }
            set { m_uniqueId = value; }
        }

        public string Mailbox
        {
            get { return m_mailbox; }
            set { m_mailbox = value; }
        }

        public int Count()
        {
            return m_folders.Count();
        }

        public bool IsEmpty()
        {
            if (m_folders.Count == 0) return true;
            else return false;
        }

        public string Name()
        {
            return m_folderName;
        }

        public string GetFullPath()
        {
            if (m_folderPath == string.Empty)
            {
                return m_folderName;
            }
            return m_folderPath + FOLDER_SEPARATOR + m_folderName;
        }

        //given a folder, mark all children for deletion
        public void DeleteAll()
        {
            foreach (Folder subFolder in m_folders.Values)
            {
                if (subFolder != null)
                {
                    subFolder.m_markedForDeletion = true;
                    subFolder.DeleteAll();
                }
            }
        }

        //for anything marked for deletion, remove it from the tree.
        //recurse through tree
        public void ExpungeAll()
        {
            ExpungeAll(true);
            lastProcessed = this;
            BuildLinks();
            lastProcessed.m_nextLinkedFolder = null;
        }

        public void BuildLinks()
        {
            foreach (Folder f in m_folders.Values)
            {
                lastProcessed.m_nextLinkedFolder = f;
                lastProcessed = f;
                f.BuildLinks();
            }
        }

        //Hack modified ExpungeAll so that it would also remove folders from the checked list
        static Folder lastProcessed = null;
        public void ExpungeAll(bool root)
        {
            try
            {

                Folder currentFolder;
                List<String> folderCleanup = new List<string>();
                //iterate over child folders
                foreach (string key in m_folders.Keys)
                {
                    currentFolder = m_folders[key];
                    if (currentFolder != null)
                    {
                        //if folder is to be expunged, remember its key for removal
                        if (currentFolder.m_markedForDeletion)
                        {
                            folderCleanup.Add(key);
                        }
                        else //if nothing is marked for deletion in this child, recursively descend that folder
                        {
                            currentFolder.ExpungeAll(false);
                        }
                    }
                }
                foreach (var v in folderCleanup)
                {
                    RemoveFolder(v);
                }
            }
            catch (Exception)
            {
            }
        }

        //remove a child folder
        public void RemoveFolder(string folderName)
        {
            if (m_folders.ContainsKey(folderName))
            {
                m_folders.Remove(folderName);
                m_invalidatedKeysList = true;
            }
        }

        /// <summary>
        /// A case insentive wrapper for GetChildFolder(string)
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        private Folder GetChildCaseInsensitiveFolder(string folderName)
        {
            // Error checking
            if (m_folders == null || folderName == null)
            {
                return null;
            }

            // Iterate over the keys' values and for each key:
            //      check the key is not null and it's lowercased version equals the folderName's lowercased version
            foreach (KeyValuePair<string, Folder> entry in m_folders)
            {
                if (entry.Key != null && entry.Key.ToLowerInvariant() == folderName.ToLowerInvariant())
                {
                    return entry.Value;
                }
            }
            //otherwise, return null
            return null;
        }

        /// <summary>
        /// Adds a folder to this folder
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public Folder AddFolder(string folderName, string folderPath)
        {
            //create a new folder if it does not already exist
            Folder newFolder = new Folder(folderName, folderPath);
            if (!m_folders.ContainsKey(folderName))
            {
                m_folders.Add(folderName, newFolder);
                m_invalidatedKeysList = true;
            }
            else
            {
                newFolder = m_folders[folderName];
            }
            //clear the flag to indicate that this folder is not yet marked for deletion
            newFolder.m_markedForDeletion = false;

            return newFolder;
        }

        public Folder GetChildFolder(string folderName)
        {
            // Sharepoint folder names are case insensitive, so we have to compensate
            return GetChildCaseInsensitiveFolder(folderName);
        }

        public IFolder GetChildIFolder(string folderName)
        {
            return GetChildCaseInsensitiveFolder(folderName);
        }

        //get our keys if we have not already and then return them
        public ICollection<string> GetFolders()
        {
            if (m_invalidatedKeysList || m_keys == null)
            {
                m_keys = m_folders.Keys.ToList();
                m_invalidatedKeysList = false;
            }
            return m_keys;
        }

        //Hack added for stored attributes - sharepoint optimizations
        public void DownloadComplete()
        {
            logger.Info("DownloadComplete() storing greatest UID: " + m_newGreatestUID);
            m_greatestUID = m_newGreatestUID;
            m_list = m_newList;
        }

        public void ClearGreatestUID()
        {
            logger.Info("ClearGreatestUID() called - clearing DB");
            m_greatestUID = 0;
            m_list = null;
        }

        public void SetGreatestUID(long greatestUID)
        {
            m_newGreatestUID = greatestUID;
            logger.Info("SetGreatestUID() m_newGreatestUID set to: " + greatestUID);
        }

        public void SetNewList(SortedList<string, long> newList)
        {
            m_newList = newList;
        }

        public long GetGreatestUID()
        {
            logger.Info("GetGreatestUID returning m_greatestUID: " + m_greatestUID);
            return m_greatestUID;
        }

        //End Hack added for stored attributes - sharepoint optimizations

        //if we are not checked, walk the linked list of folders until we find one that is, or return null
        public Folder GetCheckedFolder()
        {
            if (Selected)
            {
                return this;
            }
            else
            {
                return GetNextCheckedFolder();
            }
        }

        public Folder GetNextCheckedFolder()
        {
            Folder pNext = this;
            while (pNext.m_nextLinkedFolder != null)
            {
                pNext = pNext.m_nextLinkedFolder;
                if (pNext.Selected && !(pNext.NoSelect)) return pNext;
            }
            return null;
        }

        public int GetCheckedCount()
        {
            int cnt = 0;

            Folder pNext = this;
            while (pNext != null)
            {
                if (pNext.Selected) ++cnt;
                pNext = pNext.GetNextCheckedFolder();
            }
            return cnt;
        }

        //given a relative path to a subfolder, get a reference to it.
        //if we don't find the folder, throw
        internal Folder GetDescendant(string absPath)
        {
            string[] folders = absPath.Split(FOLDER_SEPARATOR.ToCharArray());
            Folder current = this;
            foreach (string folder in folders)
            {
                if (folder == string.Empty) continue;
                Folder nextFolder = current.GetChildFolder(folder);
                if (nextFolder == null) throw new Exception("Folder does not exist: " + absPath + " in " + folder + ".");
                current = nextFolder;
            }
            return current;
        }
    }
}
