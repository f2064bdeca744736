namespace GalviNia.message.tcp
{
    /// <summary>
    /// Enumerador que define os possiveis status de uma sessão ou datagrama.
    /// </summary>
    public static class IStatus
    {
        /// <summary>
        /// Estado inválido.
        /// </summary>
        public const int STATUS_UNKNOW = 0;
        /// <summary>
        /// Estado disponível.
        /// </summary>
        public const int STATUS_AVAILABLE = 0x00000001;
        /// <summary>
        /// Sistema ocupado
        /// </summary>
        public const int STATUS_BUSY = 0x00000002;
        /// <summary>
        /// Connectado
        /// </summary>
        public const int STATUS_CONNECTED = 0x00000004;
    }
}
