namespace GalviNia.message.tcp
{
    /// <summary>
    /// Enumerador que define os possives escopos de uma mensagem
    /// </summary>
    public static class IScope
    {
        /// <summary>
        /// Escopo padrão
        /// </summary>
        public const int SCOPE_DEFAULT = 0;
        /// <summary>
        /// Escopo de Log/requisição
        /// </summary>
        public const int SCOPE_LOGGER_REQUEST = 1;
        /// <summary>
        /// Escopo de log/ouvinte
        /// </summary>
        public const int SCOPE_LOGGER_LISTENER = 2;
    }
}
