namespace GalviNia.message.id
{
    /// <summary>
    /// Enumerador que define os possiveis tipos de requisição de um usuario
    /// </summary>
    public static class IUserRequest
    {
        /// <summary>
        /// Requisição para substituição de configuraçao
        /// </summary>
        public const int USER_REQUEST_CONFIGURATION = 0;
        /// <summary>
        /// Requisição de medição em modo comum
        /// </summary>
        public const int USER_REQUEST_COMMON_MEASURE = 1;
        /// <summary>
        /// Requisição de medição em modo intensivo
        /// </summary>
        public const int USER_REQUEST_INTENSIVE_MEASURE = 2;
        /// <summary>
        /// Requisição de atualizacao de relogio do sistema
        /// </summary>
        public const int USER_REQUEST_SIM_SYNCHRONIZATION = 3;
        /// <summary>
        /// Requisição de reinicialização do sistema
        /// </summary>
        public const int USER_REQUEST_RESTART = 4;
        /// <summary>
        /// Requisição de reinicialização do sistema Forçada.
        /// </summary>
        public const int USER_REQUEST_REBIRTH = 5;
    }
}
