/*
 * Thin wrappers over JavaScriptSerializer: Serialize turns an object into a JSON string, and
 * Deerialize parses one back into T. Each call creates a new serializer with default settings.
 */
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;
using log4net;

namespace MailAttachmentDownloader.Utils
{
    public static class JsonUtils
    {
        public static string Serialize(object obj)
        {
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(obj);
        }

        public static T Deerialize<T>(string obj)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();            
            return (T) serializer.Deserialize(obj, typeof(T));            
        }
    }
}
