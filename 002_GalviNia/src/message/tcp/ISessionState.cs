namespace GalviNia.message.tcp
{
    /// <summary>
    /// Enumerador que define os possiveis estados da sessão
    /// </summary>
    public static class ISessionState
    {
        /// <summary>
        /// Sessão aberta
        /// </summary>
        public const int SESSION_OPEN = 1;
        /// <summary>
        /// Sessão fechada
        /// </summary>
        public const int SESSION_CLOSE = 2;
    }

}
