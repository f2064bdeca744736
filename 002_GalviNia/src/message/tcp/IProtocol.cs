namespace GalviNia.message.tcp
{
    /// <summary>
    /// Enumerador que define os possiveis protocolos de comunicação
    /// </summary>
    public static class IProtocol
    {
        /// <summary>
        /// Interface de rede ethernet
        /// </summary>
        public const int PROTOCOL_ETHERNET = 0x00000001;
        /// <summary>
        /// Interface de comunicação da rede gprs
        /// </summary>
        public const int PROTOCOL_MODEM = 0x00000002;
        /// <summary>
        /// Interface de comunicao da rede zigbee
        /// </summary>
        public const int PROTOCOL_ZIGBEE = 0x00000004;
        /// <summary>
        /// Interface de conexao com periferico na porta com
        /// </summary>
        public const int PROTOCOL_COM = 0x00000008;
    }
}
