/*
 * Uploads saved files into a folder of a SharePoint site through the client object model, and
 * offers a connection test against that same folder. Both paths build a ClientContext for
 * SharepointSite, set credentials from CredType through ApplyCredentials, queue the folder work
 * and then send it with ExecuteQuery.
 */
using System;
using System.Reflection;
using log4net;

using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.BaseTools.Extractions;
using Microsoft.SharePoint.Client;
using System.Net;
using MailAttachmentDownloader.ProcessMessages;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public partial class UploadToSharepointAction : DownloadAction
    {
        public new static readonly ILog loggerMain = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public UploadToSharepointAction()
            : base(DownloadActionType.UPLOAD_TO_SHAREPOINT)
        {
        }
        public string SharepointSite { get; set; }
        public string Folder { get; set; }
        public string CredType { get; set; }
        public string CredUsername { get; set; }
        /// <summary>
        /// Holds the password in encrypted form; ApplyCredentials decrypts it for each connection.
        /// </summary>
        public string CredPassword { get; set; }
        public bool OverwriteFiles { get; set; }
        public bool TestConnection()
        {
            var webUrl = SharepointSite;
            var targetFolderUrl = Folder;
            using (var context = new ClientContext(webUrl))
            {
                // Setup credentials
                ApplyCredentials(context);

                //Characteristics of the folder is surfaced here:
                var folder = context.Web.GetFolderByServerRelativeUrl(targetFolderUrl);
                // The queued folder lookup is sent to the server by this call.
                context.ExecuteQuery();

                if (folder != null)
                {
                    return true;
                }
                else
                {
                    throw new Exception("Folder not found.");
                }
            }
        }

        public override string GetDisplayString()
        {
            return "Upload to Sharepoint";
        }

        /// <summary>
        /// Uploads the saved file into the site's folder.
        /// </summary>
        public override bool executeDownloadAction(Base session, string filename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            using (var context = new ClientContext(SharepointSite))
            {
                ApplyCredentials(context);
                var folder = context.Web.GetFolderByServerRelativeUrl(Folder);
                // Reads the whole file into memory, and the file's own name becomes its name in
                // the folder. With OverwriteFiles off, an existing file of that name is not
                // replaced.
                folder.Files.Add(new FileCreationInformation
                {
                    Content = System.IO.File.ReadAllBytes(filename),
                    Url = System.IO.Path.GetFileName(filename),
                    Overwrite = OverwriteFiles
                });
                // Nothing queued above reaches the server until this call.
                context.ExecuteQuery();
            }
            return true;
        }

        private void ApplyCredentials(ClientContext context)
        {
            // CredType picks the login. SAML 2.0 gives SharePoint Online credentials with the
            // password as a SecureString, Azure gives a plain network credential, and any other
            // value, including null, uses the credentials of the account the process runs as.
            if (CredType == "SAML 2.0")
            {
                context.Credentials = new SharePointOnlineCredentials(CredUsername, Base.StringToSecureString(EncryptionUtils.DecryptStringAES(CredPassword, EncryptionUtils._ss)));
            }
            else if (CredType == "Azure")
            {
                context.Credentials = new NetworkCredential(CredUsername, EncryptionUtils.DecryptStringAES(CredPassword, EncryptionUtils._ss));
            }
            else
            {
                //Default is to use the windows user
                context.Credentials = CredentialCache.DefaultCredentials;
            }
        }
    }
}
