using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the service serviceName of the application server at
    /// hostAndPort, over net.tcp with security off, which gives the session the contract needs.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string hostAndPort, string serviceName)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + hostAndPort + "/" + serviceName));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel on which every call is made.
        /// </summary>
        public T Channel { get; private set; }
    }
}
