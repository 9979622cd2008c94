/*
 * Copies a file to a new file, replacing every occurrence of one ASCII string's bytes with
 * another's by streaming through BinaryUtility.Replace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MailAttachmentDownloader.Utils
{
    public static class ByteUtils
    {
        public static void ReplaceInBinaryFile(string filename, string search, string replace, string newFilename)
        {
            var searchAndReplace = new List<Tuple<byte[], byte[]>>
            {
                Tuple.Create(Encoding.ASCII.GetBytes(search),Encoding.ASCII.GetBytes(replace))
            };

            using (var reader = new BinaryReader(new FileStream(filename, FileMode.Open)))
            {
                // FileMode.Create overwrites an existing newFilename; the nested usings close the
                // writer before the reader.
                using (var writer = new BinaryWriter(new FileStream(newFilename, FileMode.Create)))
                {
                    BinaryUtility.Replace(reader, writer, searchAndReplace);
                }
            }
        }
    }
}
