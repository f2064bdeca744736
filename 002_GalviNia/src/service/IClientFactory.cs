using GalviNia.message.id;
using GalviNia.message.tcp;
using Sockets.Plugin.Abstractions;

namespace GalviNia.service
{
    /// <summary>
    /// Interface que define a fabrica de clientes da comunncacao TCP do sistema.
    /// </summary>
    /// <typeparam name="T">Especialização da comunicação de servidor.</typeparam>
    /// <typeparam name="S">Especialização do contexto de serviço.</typeparam>
    /// <typeparam name="I">Especialização do cliente no serviço.</typeparam>
    public interface IClientFactory<T,S,I> 
        where T: ServiceCommunication<S,I,T>
        where S: ServiceContext
        where I: ClientInstance<T,S,I>
    {
        /// <summary>
        ///  Metodo que retorna a interface ClientInstance a partir de um socket "aberto"
        /// </summary>
        /// <param name="client">Socket ITcpSocketClient que representa o cliente comunciando com o servidor.</param>
        ClientInstance<T,S,I> getClientInstance(ITcpSocketClient client);
    }
}
