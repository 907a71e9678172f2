using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to a service of the application server over net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The channel every call to the service goes through.
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// Opens a channel to net.tcp://{server}/{service}; server is host:port. The binding has no
        /// security and gives the session the contract requires.
        /// </summary>
        public ServiceWrapper(string server, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
