namespace GalviNia.message.id
{
    /// <summary>
    ///  Enumerador que define os tipos de dados da messagem StatusReport.
    /// </summary>
    public static class IStatusReport
    {
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BATTERY_MIN = 0x00000001;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BATTERY_AVG = 0x00000002;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BATTERY_MAX = 0x00000004;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BATTERY_FIRST = 0x00000008;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BATTERY_LAST = 0x00000010;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_MODEM_MASK = 0x00000020;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_ZIGBEE_MASK = 0x00000040;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_ADC_MASK = 0x00000080;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_FLASH_MASK = 0x00000100;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_RESET_COUNTER = 0x00000200;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_TIME_MODEM_ON = 0x00000400;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_TIME_ZIGBEE_ON = 0x00000800;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_TIME_MODEM_IDLE = 0x00001000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_TIME_CONNECT_GSM = 0x00002000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_TIME_CONNECT_GPRS = 0x00004000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_TIME_ADC_HIGH_POWER = 0x00008000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_TIME_MICRO_HIGH_POWER = 0x00010000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_TX_GPRS = 0x00020000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_RX_GPRS = 0x00040000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_TX_ZIGBEE = 0x00080000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_RX_ZIGBEE = 0x00100000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_TX_GSM = 0x00200000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_RX_GSM = 0x00400000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_TX_FLASH = 0x00800000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_BYTE_RX_FLASH = 0x01000000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_SMS_TX = 0x02000000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_SMS_RX = 0x04000000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_SMS_TX_FAILURE = 0x08000000;
        /// <summary>
        /// Descritor de status
        /// </summary>
        public const int STATUS_SMS_RX_FAILURE = 0x10000000;
 
    }
}
