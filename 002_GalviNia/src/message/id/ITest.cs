namespace GalviNia.message.id
{
    /// <summary>
    /// Enumerador que define os tipos de teste que podem ser efetuados pelo sistema
    /// </summary>
    public static class ITest
    {
        /// <summary>
        /// Teste de memoria
        /// </summary>
        public const int TEST_FLASH = 1;
        /// <summary>
        /// Teste de ADC
        /// </summary>
        public const int TEST_ADC = 2;
        /// <summary>
        /// Teste de Zigbee
        /// </summary>
        public const int TEST_ZIGBEE = 4;
        /// <summary>
        /// Teste de envio de sms
        /// </summary>
        public const int TEST_SMS_SEND = 8;
        /// <summary>
        /// Teste de recebimento de SMS
        /// </summary>
        public const int TEST_SMS_RECV = 16;
        /// <summary>
        /// Teste de chamada telefonica
        /// </summary>
        public const int TEST_GSM_CALL = 32;
        /// <summary>
        /// Teste de conexoa GPRS
        /// </summary>
        public const int TEST_GPRS_CONNECT = 64;
        /// <summary>
        /// Teste ciclo de funciomento
        /// </summary>
        public const int TEST_CYCLE = 128;
        /// <summary>
        /// Teste de leitura de medidas
        /// </summary>
        public const int TEST_READ_MEASURE = 256;
        /// <summary>
        /// Teste de leitura de bateria
        /// </summary>
        public const int TEST_READ_BATTERY = 512;
    }
}
