/*
 * Two Imap steps that run once a folder is chosen. The first sends a UID SEARCH built from the
 * settings and collects the UIDs it returns. The second sends a UID FETCH for one message's
 * BODYSTRUCTURE and hands the structure text to ParseBodyStructure. Both send through
 * SendAndReceive and throw when the tagged answer is not OK, with the command and the whole
 * response in the message.
 */
using System;
using System.Collections;
using System.Xml;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Exceptions;

namespace Alredor.Utils.Imap
{
    public partial class Imap
    {
        /// <summary>
        /// Selects the folder if it is not the selected one, then puts the UIDs that the
        /// settings' search finds into asSearchResult.
        /// </summary>
        private BaseState SearchMessage_InboxPart(BaseState state, string sFolder, AdvancedSearchSettings settings, bool bExactMatch, ArrayList asSearchResult)
        {
            // Skips a SELECT round trip when the wanted folder is already the selected one.
            if (!m_bIsSelected || m_sCurrentFolder != sFolder)
            {
                SelectFolder(sFolder);
            }

            ArrayList asResult = new ArrayList();
            // A criteria string such as "UID 101:* LARGER 1000" gives the command "UID SEARCH UID
            // 101:* LARGER 1000" followed by CRLF.
            string search = IMAP_COMMAND_SEARCH_IDENTIFIER + " " + BuildSearchCriteria(settings) + LINE_BREAK_SEQUENCE;
            if (SendAndReceive(search, ref asResult) != ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
            {
                throw new SearchException(new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDPARAM,
                    search.Trim() + ". Response: " + arrayListToString(asResult)));
            }

            // An untagged line such as "* SEARCH 12 15 20" splits into "*", "SEARCH", "12", "15",
            // "20". The UIDs start at index 2, so "12", "15" and "20" are added. Several SEARCH
            // lines all add to the result, and a bare "* SEARCH" adds nothing.
            foreach (string line in asResult)
            {
                if (line.StartsWith(IMAP_SERVER_RESPONSE_MARKER + " SEARCH", StringComparison.OrdinalIgnoreCase))
                {
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 2; i < words.Length; i++)
                    {
                        asSearchResult.Add(words[i]);
                    }
                }
            }
            // The state passed in comes back unchanged.
            return state;
        }

        /// <summary>
        /// Fetches the message's BODYSTRUCTURE and walks its parts.
        /// </summary>
        private void GetBodyStructure2_unsafe(ref BaseState state, TransientState tState, string sMessageUID, XmlTextWriter oXmlWriter, bool bFetchBody)
        {
            ArrayList asResult = new ArrayList();
            string fetch = MIME_COMMAND_START_IDENTIFIER + sMessageUID + " (BODYSTRUCTURE)" + LINE_BREAK_SEQUENCE;
            if (SendAndReceive(fetch, ref asResult) != ImapResponseEnum.IMAP_SUCCESS_RESPONSE)
            {
                throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_FETCHMSG, fetch.Trim() + ". Response: " + arrayListToString(asResult));
            }

            // Only the first response line holding the marker is parsed. Its text after
            // "BODYSTRUCTURE " is passed by ref, and the method returns as soon as
            // ParseBodyStructure is done.
            const string marker = "BODYSTRUCTURE ";
            foreach (string line in asResult)
            {
                int index = line.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
                if (index != -1)
                {
                    string sBodyStruct = line.Substring(index + marker.Length);
                    bool fileWritten;
                    ParseBodyStructure(ref state, tState, sMessageUID, ref sBodyStruct, oXmlWriter, string.Empty, bFetchBody, out fileWritten);
                    return;
                }
            }
            // Reached when the fetch succeeded but no line held a BODYSTRUCTURE item.
            throw new ImapException(ImapException.ImapErrorEnum.IMAP_ERR_INVALIDHEADER, "No body structure for " + sMessageUID);
        }
    }
}
