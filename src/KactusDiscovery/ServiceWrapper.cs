using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // valueA: host:puerto del servidor de aplicaciones; valueB: nombre del servicio.
        public ServiceWrapper(string valueA, string valueB)
        {
            // Aplicar must run before CreateChannel, which opens the factory and fixes its
            // operation behaviors.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + "/" + valueB);
            TiposConocidos.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
