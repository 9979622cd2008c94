/*
 * Decodes MIME header text: quoted-printable through DecodeQP, and RFC 2047 encoded words plus a
 * percent-escaped charset'' form through DecodeMime. HexDecoderHelper provides regex match
 * evaluators that turn one or two hex byte pairs into text in a given charset. DecodeQP uses it
 * with iso-8859-1, while DecodeMime uses the charset named in each encoded word. DecodeMime walks
 * the input one encoded word at a time, appending the plain text before each word and then its
 * decoded form. On most failures it returns the original input rather than a partial result.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using log4net;

namespace MailAttachmentDownloader.BaseTools.MimeTools
{
    /// <summary>
    /// Holds a charset name, resolved with Encoding.GetEncoding on every evaluator call. An unknown
    /// charset throws from inside Regex.Replace and propagates to the caller of Replace.
    /// </summary>
    public class HexDecoderHelper
    {
        public HexDecoderHelper(string charSet)
        {
            _charSet = charSet;
        }

        /// <summary>
        /// Reads hex pairs from groups 2 and 3 as two bytes and decodes them together, so
        /// multi-byte characters survive. With utf-8, the pairs C3 and A9 give "é". The "0x" prefix
        /// is accepted by base-16 conversion.
        /// </summary>
        public string DoubleHexDecoderEvaluator(Match m)
        {
            var _byte = new Byte[2];
            _byte[0] = Convert.ToByte(Convert.ToInt32("0x" + m.Groups[2].Value, 16));
            _byte[1] = Convert.ToByte(Convert.ToInt32(m.Groups[3].Value, 16));
            return Encoding.GetEncoding(_charSet).GetString(_byte);
        }

        /// <summary>
        /// Reads only group 2 as a single byte. For example, E9 decoded as iso-8859-1 gives "é".
        /// </summary>
        public string HexDecoderEvaluator(Match m)
        {
            var _char = Convert.ToInt32(m.Groups[2].Value, 16);
            var _byte = new Byte[1];
            _byte[0] = Convert.ToByte(_char);
            return Encoding.GetEncoding(_charSet).GetString(_byte);
        }

        private string _charSet = string.Empty;
    }

    public class MIME_EncodingUtil
    {
        #region fields

        public static readonly ILog logger = LogManager.GetLogger(typeof (MIME_EncodingUtil));
        /// <summary>
        /// iso-8859-1 maps each byte 0–255 to the code point of the same value, so single bytes
        /// decode one to one.
        /// </summary>
        public static String s_binaryEncodingStr = "iso-8859-1";
        public static Encoding s_binaryEncoding = Encoding.GetEncoding(s_binaryEncodingStr);

        #endregion

        #region DecodeQP

        /// <summary>
        ///   Decodes "quoted printable" encoded string.
        /// </summary>
        /// <returns>Returns decoded string.</returns>
        public static String DecodeQP(String mimeString)
        {
            // Null passes straight through as null.
            if (mimeString == null)
            {
                return null;
            }

            // Removes the escaped tab, LF and CR sequences before hex decoding, so they disappear
            // instead of becoming characters. Only the uppercase spellings are removed, because
            // Replace is ordinal. For example, "a=0D=0Ab" becomes "ab".
            string value = mimeString.Replace("=09", string.Empty)
                .Replace("=0A", string.Empty)
                .Replace("=0D", string.Empty);

            HexDecoderHelper mimeEncodingUtil = new HexDecoderHelper(s_binaryEncodingStr);

            return DecodeQPString(value, mimeEncodingUtil);
        }

        public static String DecodeQPString(String qpString, HexDecoderHelper mimeEncodingUtil)
        {
            // res keeps the input until Replace finishes, so if decoding throws, the error is
            // logged and the input is returned unchanged.
            string res = qpString;

            try
            {
                Regex hexDecoder = new Regex(@"=([0-9a-fA-F][0-9a-fA-F])", RegexOptions.IgnoreCase);
                res = hexDecoder.Replace(res, mimeEncodingUtil.HexDecoderEvaluator);

                return res;
            }
            catch (Exception x)
            {
                logger.Error("Error while decoding QP:" + qpString, x);
                return res;
            }
        }

        #endregion

        #region DecodeMime

        /// <summary>
        ///   Decodes encoded words ( RFC 2047 ).
        /// </summary>
        /// <remarks>The words are in this format <b>=?charset?encoding?encoded text?=.</b></remarks>
        /// <param name="mimeString">Mime string.</param>
        /// <returns>Returns decoded header value.</returns>
        public static String DecodeMime(String mimeString)
        {
            // There is no null check. A null input throws inside the try, is logged, and new
            // StringBuilder(null) yields an empty builder, so the call returns "".
            StringBuilder resultStr = new StringBuilder();

            string charSet = string.Empty;
            try
            {
                string mimeStr = mimeString;
                while (mimeStr.Length > 0)
                {
                    // Matches the alternative =?'charset''...?= form. It is used only when the
                    // standard encoded-word pattern below finds nothing.
                    var quotedMatcher = Regex.Match(mimeStr, @"\=\?\'(?<charset>.*?)\'\'(?<encoded_string>.*\?\=?)");

                    var isQuotedCharset = false;


                    // Matches a standard encoded word: a charset token, a one-character encoding,
                    // and lazily matched text up to the first "?=".
                    Match matchResult = Regex.Match(mimeStr, @"=\?(?<charset>[\w-\*.]+)\?(?<encoding>\w)\?(?<encoded_string>.*?)\?=");

                    if (!matchResult.Success && quotedMatcher.Success)
                    {
                        logger.Debug("UTF-16 Processing: " + mimeStr);

                        matchResult = quotedMatcher;
                        isQuotedCharset = true;
                    }

                    if (matchResult.Success)
                    {
                        // Text before the encoded word is trimmed, so "Re: =?…?=" contributes
                        // "Re:" with no space, and whitespace between adjacent encoded words is
                        // removed.
                        resultStr.Append(mimeStr.Substring(0, matchResult.Index).Trim());

                        charSet = matchResult.Groups["charset"].Value;
                        // The quoted form has no encoding group, so this value is empty on that
                        // path.
                        string encoding = matchResult.Groups["encoding"].Value.ToUpperInvariant();
                        string encodedText = matchResult.Groups["encoded_string"].Value;

                        

                        if (isQuotedCharset)
                        {
                            try
                            {

                                var escapedQuotes = new Regex(@"%([0-9a-fA-F][0-9a-fA-F])",
                                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

                                
                                // Collects only %XX escapes as bytes and ignores every other
                                // character. For example, "%48%69" gives bytes 0x48 and 0x69,
                                // which are then decoded with the named charset.
                                var bytes = escapedQuotes.Matches(encodedText).OfType<Match>().Select((e) => Convert.ToByte(e.Groups[1].Value, 16)).ToArray();
                                
                                var outputText =
                                     Encoding.GetEncoding(charSet).GetChars(bytes);
                                resultStr.Append(new string(outputText));
                            }
                            catch (Exception)
                            {
                                // Any failure here returns the whole original input and discards
                                // what was decoded so far.
                                return mimeString;
                            }
                        }
                        else if (encoding.ToLowerInvariant().Equals("b"))
                        {
                            // Invalid base64 or an unknown charset throws to the outer catch,
                            // which returns the original input.
                            byte[] decodedBytes = Convert.FromBase64String(encodedText);
                            resultStr.Append(Encoding.GetEncoding(charSet).GetString(decodedBytes));
                        }
                        else
                        {
                            if (encoding.ToLowerInvariant().Equals("q"))
                            {
                                try
                                {
                                    //this is a workaround for exchange encoding file names using quotes
                                    Attachment testAttachment =
                                        Attachment.CreateAttachmentFromString(string.Empty, matchResult.Value);

                                    resultStr.Append(testAttachment.Name);
                                }
                                catch(Exception x)
                                {
                                    logger.Warn("Beginning to decode: " + mimeString, x);

                                    //fallback, in case the string has a double encoding
                                    Regex doubleHexDecoder = new Regex(@"(=|%)([0-9a-fA-F][0-9a-fA-F])([0-9a-fA-F][0-9a-fA-F])",
                                                                       RegexOptions.IgnoreCase);

                                    var mimeEncodingUtil2 = new HexDecoderHelper(charSet);
                                    string temp = doubleHexDecoder.Replace(encodedText, mimeEncodingUtil2.DoubleHexDecoderEvaluator);

                                    Regex hexDecoder = new Regex(@"=([0-9a-fA-F][0-9a-fA-F])", RegexOptions.IgnoreCase);
                                    resultStr.Append(hexDecoder.Replace(temp, mimeEncodingUtil2.HexDecoderEvaluator));
                                }
                            }
                            else
                            {
                                // Encodings other than B or Q stop decoding and return the
                                // original input unchanged.
                                return mimeString;
                            }
                        }

                        // Move string pointer
                        if (matchResult.Length >= mimeStr.Length)
                        {
                            break;
                        }
                        // Continues after the matched word. When the match covers the whole
                        // remainder the loop stops, and when it ends the string the remainder is
                        // empty and the while condition ends the loop.
                        mimeStr = mimeStr.Substring(matchResult.Index + matchResult.Length);
                    }
                    else
                    {
                        // No encoded word is left, so the rest is appended as is, without
                        // trimming.
                        resultStr.Append(mimeStr);
                        break;
                    }
                }
            }
            catch (Exception x)
            {
                logger.Error("Error while decoding: " + mimeString, x);
                // Any other exception replaces everything built so far with the original input.
                resultStr = new StringBuilder(mimeString);
            }


            return resultStr.ToString();
        }

        #endregion
    }
}
