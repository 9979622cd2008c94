/*
 * Kinds of post-download actions a rule can run, from saving metadata and moving mail to PDF work,
 * database steps and field validation. Members take implicit values from 0 in declaration order,
 * so inserting one shifts every later value; VALIDATE_FIELD is 25.
 */
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public enum DownloadActionType
    {
        SAVE_META_DATA,
        RUN_SCRIPT,
        DELETE_EMAIL,
        MOVE_EMAIL,
        COPY_SAVED_FILE,
        PRINT_FILE,
        RUN_COMMAND_LINE,
        PREPEND_META_DATA,
        UNZIP_FILES,
        SAVE_TO_DB,
        DOC_CONVERSION,
        UPLOAD_TO_SHAREPOINT,
        ACTION_GROUP,
        DOWNLOAD_HTTP_FILE,
        SEND_MAIL,
        EXTRACTION_STANDARD,
        EXTRACTION_ADVANCED,
        STORE_CSV_TO_DB,
        COLLATE_PDFS,
        FILENAME_FILTER,
        SPLIT_PDFS,
        MARK_AS_READ,
        LOOKUP_FROM_DB,
        DOWNLOAD_ALL_HTTP_FILES,
        DELETE_SAVED_FILE,
        VALIDATE_FIELD
    }
}
