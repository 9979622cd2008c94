/*
 * Formats an IList as text. A single element is returned bare; otherwise the elements are joined
 * by separator inside brackets, with null elements shown as "Unknown". Examples: {"a"} gives "a",
 * {"a", null} with "," gives "[a,Unknown]", an empty list gives "[]", and a null list gives
 * "[null]".
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;


namespace MailAttachmentDownloader.Utils
{
    public static class StringUtils
    {
        public const string CRLF = "\r\n";

        public static string ArrayListToString(this IList data, string separator = "\n")
        {
            if (data != null && data.Count == 1)
            {
                return data[0] != null ? data[0].ToString() : "Unknown";
            }

            var builder = @"[";

            if (data != null)
            {
                var i = 0; var l = data.Count;
                foreach (var node in data)
                {
                    builder += (node == null ? "Unknown" : node.ToString()) + ((++i) < l ? separator : string.Empty);
                }
            }
            else
            {
                builder = @"[null";
            }

            builder += @"]";

            return builder;
        }
    }
}
