/*
 * Computes shortened MD5 hex digests and does streaming byte search-and-replace. GetByteStream
 * turns a BinaryReader into a lazy byte sequence. The multi-pair Replace chains one single-pair
 * Replace per pair over that sequence. The reader/writer overload drives the chain and writes each
 * resulting byte, so input is read only as the writer pulls bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MailAttachmentDownloader.Utils
{
    public static class BinaryUtility
    {
        /// <summary>
        /// One instance, created when the type initializes, is reused by every GetMd5Hash call.
        /// </summary>
        private static MD5 _md5 = MD5.Create();

        public static string GetMd5Hash(byte[] input)
        {
            return GetMd5Hash(input, 4);
        }

        public static string GetMd5Hash(byte[] input, int divisor)
        {
            if (input == null)
            {
                return null;
            }

            byte[] hash = _md5.ComputeHash(input);

            StringBuilder sb = new StringBuilder();

            // Only the first hash.Length / divisor bytes are hex-encoded: of MD5's 16 bytes, the
            // default divisor 4 keeps 4 bytes (8 hex chars), divisor 1 keeps all 32 chars, and
            // divisor 0 throws DivideByZeroException.
            for (int i = 0; i < hash.Length / divisor; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        public static IEnumerable<byte> GetByteStream(BinaryReader reader)
        {
            byte[] buffer;
            // A read returning fewer than 1024 bytes ends the loop; a stream whose length is a
            // multiple of 1024 ends after one extra empty read.
            do
            {
                // read in chunks for efficiency
                buffer = reader.ReadBytes(1024);
                foreach (var b in buffer)
                    yield return b;
            }
            // if we were full up, there may be more
            while (buffer.Length == 1024);
        }
        public static void Replace(BinaryReader reader, BinaryWriter writer, IEnumerable<Tuple<byte[], byte[]>> searchAndReplace)
        {

            foreach (var b in Replace(GetByteStream(reader), searchAndReplace))
            {
                writer.Write(b);
            }
        }
        public static IEnumerable<byte> Replace(IEnumerable<byte> source, IEnumerable<Tuple<byte[], byte[]>> searchAndReplace)
        {

            foreach (var sr in searchAndReplace)
            {
                // Each pair wraps the previous sequence, so pairs apply in list order and a later
                // pair sees bytes an earlier one produced: "a"->"b" then "b"->"c" turns "a" into
                // "c".
                source = Replace(source, sr.Item1, sr.Item2);
            }
            return source;
        }
        // stream in a source of bytes.. if we find the input
        // bytes, return the output sequence instead
        public static IEnumerable<byte> Replace(IEnumerable<byte> input,
                                                        IEnumerable<byte> from,
                                                        IEnumerable<byte> to)
        {
            // match counts the leading bytes of from that are currently held back;
            // fromEnumerator.Current is the next pattern byte expected.
            var fromEnumerator = from.GetEnumerator();
            fromEnumerator.MoveNext();
            int match = 0;
            foreach (var x in input)
            {
                // E.g. from "ab" and input "aac": the first a sets match to 1, the second a breaks
                // it, so "a" is emitted and the second a is retested against the pattern start.
                if (match != 0 && x != fromEnumerator.Current)
                {
                    // On a broken match, emit the held-back bytes unchanged; the current byte may
                    // then start a new match.
                    foreach (var b in from.Take(match))
                        yield return b;
                    match = 0;
                    fromEnumerator.Reset();
                    fromEnumerator.MoveNext();
                }

                if (x == fromEnumerator.Current)
                {
                    match++;
                    // While pattern bytes remain, keep withholding; once the whole pattern has
                    // matched, emit to in its place.
                    if (fromEnumerator.MoveNext())
                        continue;

                    foreach (var b in to)
                        yield return b;
                    match = 0;
                    fromEnumerator.Reset();
                    fromEnumerator.MoveNext();
                    continue;
                }
                yield return x;
            }

            // Input ended mid-match, so the partly matched bytes are emitted unchanged.
            if (match != 0)
            {
                foreach (var b in from.Take(match))
                    yield return b;
            }
        }
    }
}
