namespace GalviNia.message.tcp
{
    /// <summary>
    /// Enumerador que define os possiveis formatos de uma mensagem
    /// </summary>
    public static class IFormat
    {
        /// <summary>
        /// formato binario
        /// </summary>
        public const int FORMAT_BIN = 0x00000001;
        /// <summary>
        /// formato sms
        /// </summary>
        public const int FORMAT_SMS = 0x00000002;
        /// <summary>
        /// formato tcp
        /// </summary>
        public const int FORMAT_TCP = 0x00000004;
        /// <summary>
        /// formato txt
        /// </summary>
        public const int FORMAT_TXT = 0x00000008;
    }
}
