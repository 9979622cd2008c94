/*
 * Wraps WCF over a named pipe for one contract type T and serves both sides. The service process
 * calls InstallServiceHost to publish an instance at bus + "/" + busFriendlyName. Clients call
 * InvokeWithResult or InvokeVoid, which open a fresh channel to that same address for each call.
 * Host and client build their binding from the same method, so message size limits match on both
 * ends. A static flag, separate for each closed type T, can switch client calls off.
 */
namespace AutoAttachmentDownloader
{
    using log4net;
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;

    /// <summary>
    /// this helper class will help the service and the client eg ui to interact using
    /// calls over a named pipe channel
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class ServiceHostHelper<T>
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(ServiceHelper));

        /// <summary>
        /// if false then do not use this entity, it will not function
        /// </summary>
        public static bool IsProxyInvokeEnabled = true;

        private string bus;

        private string busFriendlyName;

        /// <summary>
        /// Set by InstallServiceHost and closed by CloseServiceHost; it stays null on the client
        /// side.
        /// </summary>
        private ServiceHost serviceHost;

        public delegate R ServiceFunction<R>(T service);

        public delegate void ServiceAction(T service);

        public ServiceHostHelper(string bus, string busFriendlyName)
        {
            this.bus = bus;
            this.busFriendlyName = busFriendlyName;
        }

        public ServiceHost InstallServiceHost(T obj)
        {
            Type type = typeof(T);
            ServiceHost sh = null;
            try
            {
                logger.Debug("OPENING SYNCHRONOUS SERVICE ON AT : " + busFriendlyName);
                // Hosts the given object itself, so every pipe call is served by that single
                // instance.
                sh = new ServiceHost(obj, new Uri[] { new Uri(this.bus + "/" + busFriendlyName) });
                // An empty relative address makes the endpoint listen at the base address built
                // just above.
                sh.AddServiceEndpoint(type, getNetTCPBinding(), String.Empty);
                // The Faulted handler only logs; the faulted host is not reopened here.
                sh.Faulted += delegate (object s, EventArgs e)
                {
                    logger.Error("SERVICE HOST FAULTED: " + s);
                };
                sh.Open();

                logger.Debug("NAMED PIPE SERVICE STARTED AT : " + busFriendlyName + ", service state is: " + sh.State + " and listen uri is: " + sh.Description.Endpoints.ElementAt(0).ListenUri);
            }
            catch (Exception ex)
            {
                // Startup errors are logged, not thrown: the method returns null if construction
                // failed, or an unopened host if Open failed.
                logger.Error("Startup exception STARTING Service " + busFriendlyName, ex);
            }
            this.serviceHost = sh;
            return sh;
        }

        /// <summary>
        /// Static and independent of serviceHost, so it can close any host handed to it, and a null
        /// host is ignored.
        /// </summary>
        public static void CloseHostQuietly(ServiceHost host)
        {
            try
            {
                if (host != null)
                {
                    logger.Debug("closing service host" + host);
                    host.Close();
                    logger.Debug("DONE closing service host" + host);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error closing service host", ex);
            }
        }

        public void CloseServiceHost()
        {
            try
            {
                logger.Debug("CLOSING OUR OWN _serviceHost" + busFriendlyName);

                if (serviceHost != null)
                {
                    serviceHost.Close();
                }

                logger.Debug("DONE CLOSING OUR OWN _serviceHost" + busFriendlyName);
            }
            catch (Exception ex)
            {
                logger.Error("Error closing _serviceHost: " + busFriendlyName, ex);
            }
        }

        private NetNamedPipeBinding getNetTCPBinding()
        {
            // Sets the buffer pool to 524,288,000 bytes (500 * 1024 * 1024) and received messages
            // and strings to 655,360,000 (640 * 1024 * 1000). Arrays and single reads are capped
            // at 2,000,001.
            return new NetNamedPipeBinding
            {
                MaxBufferPoolSize = 500 * 1024 * 1024,
                MaxReceivedMessageSize = 640 * 1024 * 1000,
                MaxBufferSize = 640 * 1024 * 1000,
                ReaderQuotas =
                {
                    MaxStringContentLength = 640 * 1024 * 1000,
                    MaxBytesPerRead = 2000001,
                    MaxArrayLength = 2000001
                }
            };
        }

        public R InvokeWithResult<R>(ServiceFunction<R> fn)
        {
            // Unlike InvokeVoid, a disabled proxy throws here, since there is no result to return.
            if (!IsProxyInvokeEnabled)
            {
                throw new Exception("proxy not enabled!");
            }                
            // A new factory and channel are built for every call and disposed at the end of the
            // using block.
            using (ChannelFactory<T> cf = new ChannelFactory<T>(getNetTCPBinding(), new EndpointAddress(bus + "/" + busFriendlyName)))
            {
                T proxy = cf.CreateChannel();
                try
                {
                    return fn(proxy);
                }
                catch
                {
                    if (cf != null)
                    {
                        // On any exception the factory is aborted before the exception is rethrown
                        // unchanged.
                        cf.Abort();
                    }
                    throw;
                }
                finally
                {
                    if (cf != null)
                    {
                        cf.Close();
                    }
                }
            }
        }

        public void InvokeVoid(ServiceAction action)
        {
            if (!IsProxyInvokeEnabled)
            {
                // A disabled proxy makes void calls silently do nothing.
                return;
            }
            using (ChannelFactory<T> cf = new ChannelFactory<T>(getNetTCPBinding(), new EndpointAddress(bus + "/" + busFriendlyName)))
            {
                T proxy = cf.CreateChannel();
                try
                {
                    action(proxy);
                    return;
                }
                catch
                {
                    if (cf != null)
                    {
                        cf.Abort();
                    }
                    throw;
                }
                finally
                {
                    if (cf != null)
                    {
                        cf.Close();
                    }
                }
            }
        }

        public static void SetEnableInvokeUsingProxy(bool enabled)
        {
            logger.Debug("Setting enable invoke using proxy to new value: " + enabled);
            // The flag is a static of the generic class, so it changes only ServiceHostHelper of
            // this T, not helpers for other contract types.
            IsProxyInvokeEnabled = enabled;
        }        
    }
}
