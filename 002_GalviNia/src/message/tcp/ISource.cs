namespace GalviNia.message.tcp
{
    /// <summary>
    /// Enumerador que determina a origem de uma mensagem no sistema.
    /// </summary>
    public static class ISource
    {
        /// <summary>
        /// Origem desconhecida
        /// </summary>
        public const int SOURCE_UNKNOW = 0;
        /// <summary>
        /// Origem no core
        /// </summary>
        public const int SOURCE_CORE = 0x00000001;
        /// <summary>
        /// Origem no aplicativo.
        /// </summary>
        public const int SOURCE_APPLICATION = 0x00000002;
        /// <summary>
        /// Origem no Gateway.
        /// </summary>
        public const int SOURCE_GATEWAY = 0x00000004;
        /// <summary>
        /// Origem no Dispositivo.
        /// </summary>
        public const int SOURCE_DEVICE = 0x00000008;
        /// <summary>
        /// Origem no despachante.
        /// </summary>
        public const int SOURCE_DISPATCHER = 0x00000100;
        /// <summary>
        /// Origem no agendador.
        /// </summary>
        public const int SOURCE_SCHEDULER = 0x00000200;       
        /// <summary>
        /// Origem no encoder.
        /// </summary>
        public const int SOURCE_ENCODER = 0x00001000;
        /// <summary>
        /// Origem no decoder.
        /// </summary>
        public const int SOURCE_DECODER = 0x00002000;
        /// <summary>
        /// Origem em modulo de excessao.
        /// </summary>
        public const int SOURCE_EXCEPTION = 0x00010000;
        /// <summary>
        /// Origem no Sistema de Arquivos.
        /// </summary>
        public const int SOURCE_FILE_SYSTEM = 0x00020000;
        /// <summary>
        /// Origem nos Testes.
        /// </summary>
        public const int SOURCE_TEST = 0x00040000;
        /// <summary>
        /// Origem no Gerenciador de Threads.
        /// </summary>
        public const int SOURCE_THREAD_MANAGER = 0x00080000;
    }
}
