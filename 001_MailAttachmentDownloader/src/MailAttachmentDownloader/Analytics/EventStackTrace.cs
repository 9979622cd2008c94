/*
 * Turns an exception and its inner-exception chain into serializable trace objects for
 * EventData.eventStacktrace. GetEventTraces recurses from the outermost exception inward and adds
 * one EventStackTrace per exception, holding its type's full name, its message and one
 * EventTraceLine per stack frame. Each line takes the frame's file, line and method name. When
 * debug symbols are missing, the IL offset and type name stand in for the line and file.
 */
using MailAttachmentDownloader.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;

namespace MailAttachmentDownloader.Analytics
{
    /// <summary>
    /// One exception of the chain; traceLines is never empty.
    /// </summary>
    [DataContract]
    public class EventStackTrace
    {
        [DataMember(EmitDefaultValue = false)]
        public string type;
        [DataMember(EmitDefaultValue = false)]
        public string message;
        [DataMember(EmitDefaultValue = false)]
        public List<EventTraceLine> traceLines;
    }

    public class EventTraceBuilder
    {
        protected static readonly ILog logger = LogManager.GetLogger(typeof(EventTraceBuilder));

        /* Converts an exception to a list of Event Trace objects.
         */
        public static List<EventStackTrace> GetEventTraces (Exception e)
        {
            // A null exception gives null, not an empty list, so the eventStacktrace field can
            // simply be left unset.
            if (e == null)
            {
                return null;
            }

            var eventTraces = new List<EventStackTrace>();

            // Get all the exceptions and create a stack trace object for each
            addTraceForException(eventTraces, e);

            // Index 0 is the exception passed in. For a wrapper around an IOException, the result
            // is [wrapper, IOException].
            return eventTraces;
        }

        // Adds a new event stack trace for the exception to the list of event trace objects.
        // Recursively goes through the inner exceptions to add as well
        private static void addTraceForException(List<EventStackTrace> eventTraces, Exception e)
        {
            EventStackTrace eTrace = new EventStackTrace();

            MethodBase entryMethodBase;
            eTrace.traceLines = convertExceptionToEventTraceLines(e, out entryMethodBase);
            eTrace.type = e.GetType().FullName;
            eTrace.message = e.Message;

            eventTraces.Add(eTrace);

            // Recursion depth equals the length of the InnerException chain.
            if (e.InnerException != null)
            {
                addTraceForException(eventTraces, e.InnerException);
            }
        }

        private static List<EventTraceLine> convertExceptionToEventTraceLines(Exception e, out MethodBase entryMethodBase)
        {
            var callingAssembly = Assembly.GetExecutingAssembly();

            if (callingAssembly.EntryPoint == null)
            {
                callingAssembly = Assembly.GetCallingAssembly();
            }
            if (callingAssembly.EntryPoint == null)
            {
                callingAssembly = Assembly.GetEntryAssembly();
            }
            entryMethodBase = (callingAssembly == null) ? null : callingAssembly.EntryPoint;

            var traceLines = new List<EventTraceLine>();
            // Passing true asks for file names and line numbers, which are available only where
            // symbol files can be read.
            var stackTrace = new StackTrace (e, true);
            StackFrame[] stackTraceFrames = stackTrace.GetFrames();
            if (stackTraceFrames == null || stackTraceFrames.Length == 0)
            {
                EventTraceLine currTrace = new EventTraceLine();
                traceLines.Add(currTrace);
                currTrace.file = "UNKNOWN";
                currTrace.line = 0;
                currTrace.function = "UNKNOWN";
                return traceLines;
            }

            foreach (StackFrame currStackFrame in stackTraceFrames)
            {
                var currMethodBase = currStackFrame.GetMethod();
                entryMethodBase = currMethodBase;

                int line = currStackFrame.GetFileLineNumber();
                // Zero means no symbol information. The IL offset replaces it, so a reported line
                // can be an IL offset such as 26 instead of a source line.
                if (line == 0)
                {
                    logger.Debug(Resources.EventAnalytics_retrieveExceptionStackTrace_Couldn_t_get_file_line_number_use_IL_offset_instead);
                    line = currStackFrame.GetILOffset();
                }

                var filename = currStackFrame.GetFileName();
                if (string.IsNullOrEmpty(filename))
                {
                    // Without a source file name, the frame's reflected type name stands in, for
                    // example "Namespace.ClassName".
                    filename = (currMethodBase.ReflectedType != null) ? currMethodBase.ReflectedType.FullName : Resources.EventAnalytics_retrieveExceptionStackTrace_UNKNOWN;
                }

                var traceLine = new EventTraceLine();
                traceLine.file = filename;
                traceLine.line = line;
                traceLine.function = currMethodBase.Name;
                traceLines.Add(traceLine);
            }

            return traceLines;
        }
    }

    /// <summary>
    /// One stack frame: file or type name, line or IL offset, and method name.
    /// </summary>
    public class EventTraceLine
    {
        [DataMember(EmitDefaultValue = false)]
        public string file;
        [DataMember(EmitDefaultValue = false)]
        public int line;
        [DataMember(EmitDefaultValue = false)]
        public string function;
    }
}
