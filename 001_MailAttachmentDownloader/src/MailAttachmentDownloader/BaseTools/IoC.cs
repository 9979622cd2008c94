using System;

namespace MailAttachmentDownloader.BaseTools
{
    /// <summary>
    /// Creates the service a key names: the requested type, built from the arguments.
    /// </summary>
    public static class IoC
    {
        public static T Resolve<T>(string key, object[] args)
        {
            return (T)Activator.CreateInstance(typeof(T), args);
        }
    }
}
