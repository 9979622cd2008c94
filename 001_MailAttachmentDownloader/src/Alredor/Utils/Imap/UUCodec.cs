using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Alredor.Utils.Imap
{
    /// <summary>
    /// Repairs base64 text and decodes uuencoded bodies.
    /// </summary>
    public static class UUCodec
    {
        private static readonly Regex s_begin = new Regex(@"^begin [0-7]{3,4} [^\r\n]+\r?\n", RegexOptions.Multiline);

        /// <summary>
        /// Drops characters outside the base64 alphabet and misplaced padding, then pads the
        /// text to a multiple of four.
        /// </summary>
        public static string TryRemovePaddingFromBase64(string text)
        {
            string body = Regex.Replace(text ?? string.Empty, "[^A-Za-z0-9+/]", string.Empty);
            if (body.Length % 4 == 1)
                body = body.Substring(0, body.Length - 1);
            return body.PadRight((body.Length + 3) / 4 * 4, '=');
        }

        /// <summary>
        /// Decodes data that holds a uuencoded file ("begin 644 name" ... "end"); any other data
        /// is returned as it is.
        /// </summary>
        public static byte[] TryUUDecode(byte[] data)
        {
            if (data == null)
                return null;
            string text = Encoding.ASCII.GetString(data);
            Match begin = s_begin.Match(text);
            if (!begin.Success)
                return data;
            var output = new MemoryStream();
            using (var reader = new StringReader(text.Substring(begin.Index + begin.Length)))
            {
                string line;
                while ((line = reader.ReadLine()) != null && line != "end")
                {
                    if (line.Length == 0)
                        continue;
                    int count = (line[0] - 32) & 63;
                    if (count == 0)
                        continue;
                    for (int i = 1, written = 0; written < count; i += 4)
                    {
                        int[] c = new int[4];
                        for (int j = 0; j < 4; j++)
                            c[j] = i + j < line.Length ? (line[i + j] - 32) & 63 : 0;
                        byte[] bytes = { (byte)(c[0] << 2 | c[1] >> 4), (byte)(c[1] << 4 | c[2] >> 2), (byte)(c[2] << 6 | c[3]) };
                        int n = Math.Min(3, count - written);
                        output.Write(bytes, 0, n);
                        written += n;
                    }
                }
            }
            return output.ToArray();
        }
    }
}
