/*
 * Looks up the email address behind an OAuth access token by calling Google's userinfo endpoint
 * and reading its JSON reply. getEmailFromAccessToken builds the URL with CreateRequest, passes it
 * to MakeRequest, and reads the Email field of the parsed Response. MakeRequest logs any failure
 * and returns null instead of throwing. Reading Email from that null then throws in the caller,
 * which logs it and tries again.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Net;

namespace MailAttachmentDownloader.OAuth
{
    public class GMailEmailProfile
    {
        [DataContract]
        public class Response
        {
            [DataMember(Name = "email")]
            public string Email { get; set; }
        }

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(GMailEmailProfile));

        public static string getEmailFromAccessToken(string accessToken)
        {
            string email;
            // At most two attempts are made, and null is returned if both fail. A response that
            // parses but has no email returns null at once, with no retry.
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    email = MakeRequest(CreateRequest(accessToken)).Email;
                }
                catch (Exception ex)
                {
                    logger.Error("Error getting email account.", ex);
                    continue;
                }
                return email;
            }
            return null;
        }

        public static string CreateRequest(string accessToken)
        {
            // The token is URL-encoded so that characters such as '+' or '/' survive in the query
            // string.
            return ("https://www.googleapis.com/oauth2/v1/userinfo?alt=json&access_token=" + HttpUtility.UrlEncode(accessToken));
        }

        public static Response MakeRequest(string requestUrl)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(requestUrl) as HttpWebRequest;
                HttpWebResponse response;
                using (response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new Exception(String.Format(
                        "Server error (HTTP {0}: {1}).",
                        response.StatusCode,
                        response.StatusDescription));
                    // Only the "email" member is mapped, so any other JSON fields in the reply are
                    // ignored.
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(
                        typeof(Response));
                    return ser.ReadObject(response.GetResponseStream()) as Response;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception", ex);
                return null;
            }
        }
    }
}
