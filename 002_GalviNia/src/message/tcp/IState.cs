namespace GalviNia.message.tcp
{
    /// <summary>
    /// Estados que uma sessao tem enquanto em operacao junto ao servidor
    /// </summary>
    public static class IState
    {
        /// <summary>
        /// Registrando a sessão no serviço
        /// </summary>
        public const int STATE_REGISTERING = 0x00000001;
        /// <summary>
        /// Desregistrando a sessão do serviço
        /// </summary>
        public const int STATE_UNREGISTERING = 0x00000002;
        /// <summary>
        /// Sessão no processo de expirar
        /// </summary>
        public const int STATE_EXPIRING = 0x00000004; 
        /// <summary>
        /// Sessão em processo de verificação
        /// </summary>
        public const int STATE_VERIFYING = 0x00000008; 
    }
}
