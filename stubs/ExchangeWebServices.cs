// Stand-in for Microsoft.Exchange.WebServices (an Exchange server that can't be had): a mailbox is
// a local folder (a file:// service URL, or EXCHANGE_ROOT/host/user), its mail folders are
// subfolders, and each message is an .eml file whose read mark is a ".read" file beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using MimeKit;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2010_SP2 }
    public enum WellKnownFolderName { MsgFolderRoot }
    public enum DeleteMode { HardDelete, SoftDelete, MoveToDeletedItems }
    public enum ConflictResolutionMode { AutoResolve }

    public class WebCredentials
    {
        public WebCredentials(string username, string password) { Credentials = new NetworkCredential(username, password); }
        internal NetworkCredential Credentials { get; }
    }

    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    public class FolderId
    {
        public FolderId(string uniqueId) { UniqueId = uniqueId ?? string.Empty; }
        public string UniqueId { get; }
    }

    public class ItemId
    {
        public ItemId(string uniqueId) { UniqueId = uniqueId; }
        public string UniqueId { get; }
    }

    public class FolderView
    {
        public FolderView(int pageSize) { PageSize = pageSize; }
        public int PageSize { get; }
    }

    public class ItemView
    {
        public ItemView(int pageSize) { PageSize = pageSize; }
        public int PageSize { get; }
    }

    public class Folder
    {
        internal Folder(string id) { Id = new FolderId(id); }
        public FolderId Id { get; }
        public string DisplayName { get { return Path.GetFileName(Id.UniqueId); } }
    }

    public class Item
    {
        internal Item(string id) { Id = new ItemId(id); }
        public ItemId Id { get; }
    }

    public class FileAttachment
    {
        private readonly MimeEntity entity;

        internal FileAttachment(MimeEntity entity)
        {
            this.entity = entity;
            Name = entity.ContentDisposition?.FileName ?? entity.ContentType.Name;
            ContentType = entity.ContentType.MimeType;
        }

        public string Name { get; }
        public string ContentType { get; }
        public byte[] Content { get; private set; }

        public void Load()
        {
            using (var content = new MemoryStream())
            {
                if (entity is MimePart part)
                    part.Content.DecodeTo(content);
                else if (entity is MessagePart message)
                    message.Message.WriteTo(content);
                Content = content.ToArray();
            }
        }
    }

    public class EmailMessage : Item
    {
        private readonly ExchangeService service;
        private readonly MimeMessage message;

        private EmailMessage(ExchangeService service, string id) : base(id)
        {
            this.service = service;
            message = MimeMessage.Load(service.PathOf(id));
            IsRead = File.Exists(service.PathOf(id) + ".read");
        }

        public static EmailMessage Bind(ExchangeService service, ItemId id)
        {
            // A missing item throws ServiceRequestException here, whereas the library reports an
            // unknown item id with ServiceResponseException (ErrorItemNotFound).
            if (!File.Exists(service.PathOf(id.UniqueId)))
                throw new ServiceRequestException("The specified object was not found in the store: " + id.UniqueId);
            return new EmailMessage(service, id.UniqueId);
        }

        public string Subject { get { return message.Subject; } }
        public string From { get { return message.From.ToString(); } }
        public string DisplayTo { get { return message.To.ToString(); } }
        public string DisplayCc { get { return message.Cc.ToString(); } }
        /// <summary>
        /// Taken from the message's Date header, which is the sender's timestamp, not the time the
        /// server received the message as in the library.
        /// </summary>
        public DateTime DateTimeReceived { get { return message.Date.LocalDateTime; } }
        public bool IsRead { get; set; }
        public List<FileAttachment> Attachments { get { return message.Attachments.Select(a => new FileAttachment(a)).ToList(); } }

        /// <summary>
        /// The mode is ignored, and only the read mark is written, whereas the library saves every
        /// changed property of the item.
        /// </summary>
        public void Update(ConflictResolutionMode mode)
        {
            string mark = service.PathOf(Id.UniqueId) + ".read";
            if (IsRead)
                File.WriteAllText(mark, string.Empty);
            else
                File.Delete(mark);
        }

        /// <summary>
        /// Returns nothing and keeps the old Id, which then points to no file, whereas the
        /// library's Move returns the moved item with its new id.
        /// </summary>
        public void Move(FolderId destination)
        {
            string source = service.PathOf(Id.UniqueId);
            string target = Path.Combine(service.PathOf(destination.UniqueId), Path.GetFileName(source));
            File.Move(source, target);
            if (File.Exists(source + ".read"))
                File.Move(source + ".read", target + ".read");
        }

        /// <summary>
        /// Every mode removes the file and its mark outright, whereas the library's SoftDelete and
        /// MoveToDeletedItems leave the item recoverable.
        /// </summary>
        public void Delete(DeleteMode mode)
        {
            string source = service.PathOf(Id.UniqueId);
            File.Delete(source);
            File.Delete(source + ".read");
        }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion version) { }

        public Uri Url { get; set; }
        public WebCredentials Credentials { get; set; }

        private string Root
        {
            get
            {
                if (Url == null)
                    throw new ServiceRequestException("The Url property on the ExchangeService object must be set.");
                if (Url.IsFile)
                    return Url.LocalPath;
                string user = Credentials == null ? string.Empty : Credentials.Credentials.UserName;
                return Path.Combine(Environment.GetEnvironmentVariable("EXCHANGE_ROOT") ?? Path.Combine(Path.GetTempPath(), "Exchange"), Url.Host, user);
            }
        }

        internal string PathOf(string id)
        {
            return Path.Combine(Root, id.Replace('/', Path.DirectorySeparatorChar));
        }

        private string FolderPath(FolderId id)
        {
            string path = PathOf(id.UniqueId);
            if (!Directory.Exists(path))
                throw new ServiceRequestException("The request failed. The mailbox folder could not be reached: " + id.UniqueId);
            return path;
        }

        private string Relative(string path)
        {
            return path.Substring(Root.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
        }

        public IEnumerable<Folder> FindFolders(WellKnownFolderName parent, FolderView view)
        {
            return FindFolders(new FolderId(string.Empty), view);
        }

        public IEnumerable<Folder> FindFolders(FolderId parent, FolderView view)
        {
            return Directory.GetDirectories(FolderPath(parent)).OrderBy(d => d).Take(view.PageSize).Select(d => new Folder(Relative(d))).ToList();
        }

        public IEnumerable<Item> FindItems(FolderId folder, ItemView view)
        {
            return Directory.GetFiles(FolderPath(folder), "*.eml").OrderBy(f => f).Take(view.PageSize).Select(f => new Item(Relative(f))).ToList();
        }
    }
}
