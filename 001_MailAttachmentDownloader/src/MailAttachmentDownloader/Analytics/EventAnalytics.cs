/*
 * Posts analytics events as JSON to one configured endpoint. EventAnalytics keeps the host URL and
 * API key given to its constructor. SendEvent stamps the key onto an EventData, serializes it with
 * JsonUtils and sends it as a UTF-8 POST body. It returns true only when the reply is HTTP 200.
 * EventData and its nested custom-variable classes are data contracts whose members all set
 * EmitDefaultValue = false, so a contract-aware serializer leaves unset (null) members out of the
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using System.Net;
using System.Runtime.Serialization.Json;
using System.IO;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloader.Properties;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace MailAttachmentDownloader.Analytics
{
    /*
     * Sends event data to the API
     */
    public class EventAnalytics
    {
        /// <summary>
        /// The endpoint passed unchanged to WebRequest.Create, so it must be an absolute URI.
        /// </summary>
        private string m_host;

        /// <summary>
        /// Copied into every event by SendEvent.
        /// </summary>
        private string m_apiKey;

        public EventAnalytics(String host, String apiKey)
        {
            m_host = host;
            m_apiKey = apiKey;
        }

        protected static readonly ILog logger = LogManager.GetLogger(typeof(EventAnalytics));

        /* Sends parameter Data as JSON to API. The API is not REST complient so there is no point in abstracting the
         * type of request being sent. This function is the place where the API request is set.
         * 
         * returns true if event was successfully sent to the API and false otherwise.
         */
        public bool SendEvent(EventData data)
        {
            // Replaces any key the caller set, and the caller's EventData is changed in place, so
            // it still carries the key after the call.
            data.apiKey = m_apiKey;


            String jsonString = JsonUtils.Serialize(data);
            // ContentLength below must count bytes, not characters; "é" is one char but two UTF-8
            // bytes.
            var requestBytes = System.Text.Encoding.UTF8.GetBytes(jsonString);

            WebRequest request = WebRequest.Create(m_host);
            request.Method = "POST";
            // Must be set before GetRequestStream is called, because WebRequest rejects header
            // changes once the body stream is open.
            request.ContentLength = requestBytes.Length;
            request.ContentType = "application/json";

            // Disposing the stream ends the body before GetResponse sends the request.
            using (var dataStream = request.GetRequestStream())
            {
                dataStream.Write(requestBytes, 0, requestBytes.Length);
            }

            // For 4xx/5xx statuses GetResponse throws a WebException, so those reach the caller as
            // exceptions. False is returned only for a completed reply that is not 200, such as
            // 204, or for a response that is not an HttpWebResponse.
            using (WebResponse response = request.GetResponse())
            {
                logger.Debug("[EventAnalytics.SendEvent] Got Response: " + response.ToString());
                // An exact type comparison, so a subclass of HttpWebResponse fails this test and
                // yields false.
                if (response.GetType() == typeof(HttpWebResponse) && ((HttpWebResponse)response).StatusCode == HttpStatusCode.OK)
                {
                    // success
                    return true;
                }
            }

            return false;
        }
    }

    /*
     * Contains the Event Data
     */
    [DataContract]
    public class EventData
    {
        #region Captured as needed
        [DataMember(EmitDefaultValue = false)]
        public string apiKey;

        [DataMember(EmitDefaultValue = false)]
        public string eventTime;

        [DataMember(EmitDefaultValue = false)]
        public string eventUser;

        [DataMember(EmitDefaultValue = false)]
        public string eventSession;

        [DataMember(EmitDefaultValue = false)]
        public string eventType;

        [DataMember(EmitDefaultValue = false)]
        public string classification;

        [DataMember(EmitDefaultValue = false)]
        public string eventMessage;

        /// <summary>
        /// One entry per exception in the InnerException chain, outermost first, as built by
        /// EventTraceBuilder.GetEventTraces.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public List<EventStackTrace> eventStacktrace;

        [DataMember(EmitDefaultValue = false)]
        public string eventParams;

        [DataMember(EmitDefaultValue = false)]
        public string contextAppVersion;

        [DataMember(EmitDefaultValue = false)]
        public string contextEnvName;

        [DataMember(EmitDefaultValue = false)]
        public string contextServerVersion;

        [DataMember(EmitDefaultValue = false)]
        public string contextEnvHostname;

        /// <summary>
        /// Uses the same type as customSegments, so each can carry up to ten strings and ten
        /// numbers.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public EventDataCustomVars customProperties;

        [DataMember(EmitDefaultValue = false)]
        public EventDataCustomVars customSegments;

        [DataMember(EmitDefaultValue = false)]
        public string logLevel;

        #endregion
    }

    /// <summary>
    /// Ten optional numeric slots. Null is omitted from the output, but 0.0 is not null, so a value
    /// of 0.0 is still emitted.
    /// </summary>
    [DataContract]
    public class EventDataCustomVarDouble
    {
        [DataMember(EmitDefaultValue = false)]
        public double? customData1;
        [DataMember(EmitDefaultValue = false)]
        public double? customData2;
        [DataMember(EmitDefaultValue = false)]
        public double? customData3;
        [DataMember(EmitDefaultValue = false)]
        public double? customData4;
        [DataMember(EmitDefaultValue = false)]
        public double? customData5;
        [DataMember(EmitDefaultValue = false)]
        public double? customData6;
        [DataMember(EmitDefaultValue = false)]
        public double? customData7;
        [DataMember(EmitDefaultValue = false)]
        public double? customData8;
        [DataMember(EmitDefaultValue = false)]
        public double? customData9;
        [DataMember(EmitDefaultValue = false)]
        public double? customData10;

    }

    [DataContract]
    public class EventDataCustomVarStrings
    {
        [DataMember(EmitDefaultValue = false)]
        public string customData1;
        [DataMember(EmitDefaultValue = false)]
        public string customData2;
        [DataMember(EmitDefaultValue = false)]
        public string customData3;
        [DataMember(EmitDefaultValue = false)]
        public string customData4;
        [DataMember(EmitDefaultValue = false)]
        public string customData5;
        [DataMember(EmitDefaultValue = false)]
        public string customData6;
        [DataMember(EmitDefaultValue = false)]
        public string customData7;
        [DataMember(EmitDefaultValue = false)]
        public string customData8;
        [DataMember(EmitDefaultValue = false)]
        public string customData9;
        [DataMember(EmitDefaultValue = false)]
        public string customData10;

    }

    /// <summary>
    /// Either half may be null, and a null half is omitted from the output.
    /// </summary>
    [DataContract]
    public class EventDataCustomVars
    {
        [DataMember(EmitDefaultValue = false)]
        public EventDataCustomVarStrings stringData;

        [DataMember(EmitDefaultValue = false)]
        public EventDataCustomVarDouble doubleData;

    }
}
