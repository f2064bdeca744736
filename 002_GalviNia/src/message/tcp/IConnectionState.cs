namespace GalviNia.message.tcp
{
    /// <summary>
    /// Enumerador que define os possiveis estados da conexão
    /// </summary>
    public static class IConnectionState
    {
        /// <summary>
        /// Conectando-se ao core
        /// </summary>
        public const int STATE_CONNECTING = 0x00000001;
        /// <summary>
        /// Conectado ao core
        /// </summary>
        public const int STATE_CONNECTED = 0x00000002;
        /// <summary>
        /// Falha na conexão com o core
        /// </summary>
        public const int STATE_FAILURE = 0x00000004;
        /// <summary>
        /// Core ocupado
        /// </summary>
        public const int STATE_BUSY = 0x00000008;
        /// <summary>
        /// Core indisponível
        /// </summary>
        public const int STATE_UNAVAILABLE = 0x00000010;
    }

}
