using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the service valueB of the application server at valueA
    /// (host:port), over net.tcp with security off, which gives the session the contract needs.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel on which every call is made.
        /// </summary>
        public T Channel { get; private set; }
    }
}
