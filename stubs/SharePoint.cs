// Stand-in for the SharePoint client object model (a server that can't be had): a site is a local
// folder (a file:// site URL, or SHAREPOINT_ROOT/host/path), and its folders are subfolders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;

namespace Microsoft.SharePoint.Client
{
    public class SharePointOnlineCredentials : ICredentials
    {
        private readonly NetworkCredential credential;

        public SharePointOnlineCredentials(string username, SecureString password)
        {
            credential = new NetworkCredential(username, password);
        }

        public NetworkCredential GetCredential(Uri uri, string authType) { return credential; }
    }

    public class ServerException : Exception
    {
        public ServerException(string message) : base(message) { }
    }

    public class FileCreationInformation
    {
        public byte[] Content { get; set; }
        public string Url { get; set; }
        public bool Overwrite { get; set; }
    }

    public class File
    {
    }

    public class FileCollection
    {
        private readonly ClientContext context;
        private readonly Folder folder;

        internal FileCollection(ClientContext context, Folder folder)
        {
            this.context = context;
            this.folder = folder;
        }

        /// <summary>The file is written when the query runs.</summary>
        public File Add(FileCreationInformation information)
        {
            context.Pending.Add(() =>
            {
                string path = Path.Combine(folder.LocalPath, information.Url);
                if (!information.Overwrite && System.IO.File.Exists(path))
                    throw new ServerException("A file with the name " + information.Url + " already exists.");
                System.IO.File.WriteAllBytes(path, information.Content);
            });
            // The returned File has no members at all, while the real client object model returns
            // a File whose properties can be loaded and read after ExecuteQuery.
            return new File();
        }
    }

    public class Folder
    {
        internal Folder(ClientContext context, string path)
        {
            LocalPath = path;
            Files = new FileCollection(context, this);
        }

        internal string LocalPath { get; }

        public FileCollection Files { get; }
    }

    public class Web
    {
        private readonly ClientContext context;

        internal Web(ClientContext context) { this.context = context; }

        public Folder GetFolderByServerRelativeUrl(string serverRelativeUrl)
        {
            var folder = new Folder(context, Path.Combine(context.SiteFolder, (serverRelativeUrl ?? string.Empty).Trim('/')));
            context.Pending.Add(() =>
            {
                if (!Directory.Exists(folder.LocalPath))
                    throw new ServerException("File Not Found: " + serverRelativeUrl);
            });
            return folder;
        }
    }

    public class ClientContext : IDisposable
    {
        internal readonly List<Action> Pending = new List<Action>();

        public ClientContext(string webFullUrl)
        {
            var uri = new Uri(webFullUrl);
            SiteFolder = uri.IsFile ? uri.LocalPath
                : Path.Combine(Environment.GetEnvironmentVariable("SHAREPOINT_ROOT") ?? Path.Combine(Path.GetTempPath(), "SharePoint"),
                    uri.Host, uri.AbsolutePath.Trim('/'));
            Web = new Web(this);
        }

        internal string SiteFolder { get; }

        /// <summary>
        /// Nothing here ever reads Credentials, so any credentials or none pass, unlike a real
        /// ClientContext, which authenticates with them when the query runs.
        /// </summary>
        public ICredentials Credentials { get; set; }

        public Web Web { get; }

        public void ExecuteQuery()
        {
            if (!Directory.Exists(SiteFolder))
                throw new WebException("The site could not be reached: " + SiteFolder);
            var actions = Pending.ToArray();
            Pending.Clear();
            foreach (var action in actions)
                action();
        }

        public void Dispose() { }
    }
}
