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
        public const int STATE_CONNECTING = (int)0x00000001;
        /// <summary>
        /// Conectado ao core
        /// </summary>
        public const int STATE_CONNECTED = (int)0x00000002;
        /// <summary>
        /// Falha na conexão com o core
        /// </summary>
        public const int STATE_FAILURE = (int)0x00000004;
        /// <summary>
        /// Core ocupado
        /// </summary>
        public const int STATE_BUSY = (int)0x00000008;
        /// <summary>
        /// Core indisponível
        /// </summary>
        public const int STATE_UNAVAILABLE = (int)0x00000010;
    }

}
