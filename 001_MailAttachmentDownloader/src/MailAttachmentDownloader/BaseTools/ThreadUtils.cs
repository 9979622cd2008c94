/*
 * Captures the call stack of another managed thread by suspending it, reading its stack and
 * resuming it, and returns null when that fails. Before the target is suspended, a helper thread
 * is started and keeps calling Resume on the target every 200 ms until the capture finishes. This
 * means the target does not stay suspended if the capturing thread stalls.
 */
using System;
using System.Diagnostics;
using System.Threading;
using log4net;

namespace MailAttachmentDownloader.BaseTools
{
    public class ThreadUtils
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(ThreadUtils));


        public static StackTrace GetStackTrace(Thread targetThread)
        {
            // targetThread must not be null: these log calls read its properties before any
            // exception handling applies.
            logger.Fatal("attempting to print stack of threadid = " + targetThread.ManagedThreadId);
            logger.Fatal("threads name = " + targetThread.Name);
            logger.Fatal("status = " + targetThread.ThreadState);

            try
            {
                using (var ready = new ManualResetEvent(false))
                using (var complete = new ManualResetEvent(false))
                {
                    var helper = new Thread(() =>
                        {
                            // Signals that the helper is running. The caller waits for this before
                            // calling Suspend, so the resume loop is already in place when the
                            // target stops.
                            ready.Set();

                            while (!complete.WaitOne(200))
                                try
                                {
                                    targetThread.Resume();
                                }
                                catch (Exception)
                                {
                                }
                        }) { Name = "StackTrace helper" };
                    try
                    {
                        helper.Start();
                        ready.WaitOne();

                        targetThread.Suspend();
                        StackTrace trace = null;
                        try
                        {
                            trace = new StackTrace(targetThread, true);
                        }
                        catch (ThreadStateException)
                        {
                            // Thread was running/stopped/etc
                        }
                        try
                        {
                            targetThread.Resume();
                        }
                        catch (ThreadStateException)
                        {
                            // Thread was running/stopped/etc
                        }

                        return trace;
                    }
                    finally
                    {
                        // Stops the helper's resume loop and waits for it to end, on both the
                        // normal and the exceptional path, so the helper never outlives this call.
                        complete.Set();
                        helper.Join();
                    }
                }
            }
            catch (Exception)
            {
 // targetThread is no longer available, and exception 
                // indicates this fact
            }

            return null;
        }
    }
}
