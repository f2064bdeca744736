namespace GalviNia.message.id
{
    /// <summary>
    /// Enumerador que define os possiveis estados de uma requisição de um usuario
    /// </summary>
    public static class IRequestState
    {
        /// <summary>
        /// Estado indefinido
        /// </summary>
        public const int REQUEST_STATE_NONE = 0;
        /// <summary>
        /// Requisição está sendo processada
        /// </summary>
        public const int REQUEST_STATE_ON_PROGRESS = 1;
        /// <summary>
        /// Requisição processada com sucesso
        /// </summary>
        public const int REQUEST_STATE_SUCCESS = 2;
        /// <summary>
        /// Requisição processada com falha
        /// </summary>
        public const int REQUEST_STATE_FAILURE = 3;
        /// <summary>
        /// Requisição cancelada por demora
        /// </summary>
        public const int REQUEST_STATE_TIMEOUT = 4;
    }
}
