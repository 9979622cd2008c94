// Stand-in for SharpBrake (the Airbrake error tracker client): builds the notice and sends nothing.
using System;

namespace SharpBrake
{
    public class AirbrakeConfiguration
    {
        public string ServerUri { get; set; }
        public string ApiKey { get; set; }
        public string EnvironmentName { get; set; }
        public string AppVersion { get; set; }
    }

    public class AirbrakeClient
    {
        public AirbrakeClient(AirbrakeConfiguration configuration) { }

        public void Send(Serialization.AirbrakeNotice notice) { }
    }

    public class AirbrakeNoticeBuilder
    {
        public AirbrakeNoticeBuilder(AirbrakeConfiguration configuration) { }

        public Serialization.AirbrakeNotice Notice(Exception exception)
        {
            // Only the raw exception is set, whereas the real builder turns it into an error
            // record with a backtrace and adds the API key and environment from the configuration,
            // which this stub ignores.
            return new Serialization.AirbrakeNotice { Error = exception };
        }
    }
}

namespace SharpBrake.Serialization
{
    public class AirbrakeVar
    {
        public AirbrakeVar(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }
    }

    public class AirbrakeRequest
    {
        public AirbrakeVar[] Session { get; set; }
    }

    public class AirbrakeNotice
    {
        public Exception Error { get; set; }
        public AirbrakeRequest Request { get; } = new AirbrakeRequest();
    }
}
