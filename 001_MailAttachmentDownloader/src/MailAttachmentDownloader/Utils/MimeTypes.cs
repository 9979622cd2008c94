/*
 * Maps MIME types to file extensions through one shared dictionary whose keys compare
 * case-sensitively, so a caller must lower-case a type such as "Application/PDF" before looking it
 * up.
 */
using System.Collections.Generic;

namespace MailAttachmentDownloader.Utils
{
    /// <summary>
    /// File extension (with its dot) for each lower-case MIME type.
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// Several types share an extension, such as both zip types giving ".zip" and both XML
        /// types giving ".xml", so the map cannot be inverted one to one. A type missing from the
        /// map makes the indexer throw KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<string, string> mimeTypeToExtensionMap = new Dictionary<string, string>
        {
            { "application/pdf", ".pdf" },
            { "application/msword", ".doc" },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ".docx" },
            { "application/vnd.ms-excel", ".xls" },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx" },
            { "application/vnd.ms-powerpoint", ".ppt" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", ".pptx" },
            { "application/vnd.oasis.opendocument.text", ".odt" },
            { "application/vnd.oasis.opendocument.spreadsheet", ".ods" },
            { "application/rtf", ".rtf" },
            { "application/zip", ".zip" },
            { "application/x-zip-compressed", ".zip" },
            { "application/x-7z-compressed", ".7z" },
            { "application/x-rar-compressed", ".rar" },
            { "application/gzip", ".gz" },
            { "application/json", ".json" },
            { "application/xml", ".xml" },
            { "application/octet-stream", ".dat" },
            { "text/plain", ".txt" },
            { "text/html", ".html" },
            { "text/csv", ".csv" },
            { "text/xml", ".xml" },
            { "text/calendar", ".ics" },
            { "message/rfc822", ".eml" },
            { "image/jpeg", ".jpg" },
            { "image/png", ".png" },
            { "image/gif", ".gif" },
            { "image/bmp", ".bmp" },
            { "image/tiff", ".tif" },
            { "audio/mpeg", ".mp3" },
            { "audio/wav", ".wav" },
            { "video/mp4", ".mp4" },
        };
    }
}
