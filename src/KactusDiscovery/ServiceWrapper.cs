namespace KactusDiscovery
{
    using System.ServiceModel;
    using System.Xml;

    /// <summary>
    /// Opens a session channel of contract T to the application server at net.tcp://{valueA}:{valueB}/{T's name},
    /// where valueA is the host and valueB the TCP port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            // Data packets travel as byte arrays, which the default quotas cap at 16,384 bytes.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            this.Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
