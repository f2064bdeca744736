namespace GalviNia.message.sms
{
    /// <summary>
    /// Enumerador que define as possiveis causas de uma mensagem SMS
    /// para o gateway GSM
    /// </summary>
    public static class ICause
    {
        /// <summary>
        /// Causa desconhecida.
        /// </summary>
        public const int CAUSE_UNKNOWN = 0;
        /// <summary>
        /// Causa de reset de aparelho
        /// </summary>
        public const int CAUSE_RESTART = 1;
        /// <summary>
        /// Causa de falta de energia
        /// </summary>
        public const int CAUSE_MAIN_POWER_MISSING = 2;
        /// <summary>
        /// Causa de requisição de usuario
        /// </summary>
        public const int CAUSE_USER_REQUEST = 3;
        /// <summary>
        /// Causa de retorno de energia
        /// </summary>
        public const int CAUSE_MAIN_POWER_RESTORE = 4;
        /// <summary>
        /// Causa de falta de energia temporária
        /// </summary>
        public const int CAUSE_MAIN_POWER_TEMPORARY_MISSING = 8;
        /// <summary>
        /// Causa de evento de violação alta julgada.
        /// </summary>
        public const int EVENT_RANGE_HIGH_EXCEED = 9;
        /// <summary>
        /// Causa de reentrada de medida faixa alta.
        /// </summary>
        public const int EVENT_RANGE_HIGH_REENTER = 10;
        /// <summary>
        /// Causa de entrada de medida faixa alta.
        /// </summary>
        public const int EVENT_RANGE_HIGH_ENTER = 11;
        /// <summary>
        /// No interior da faixa normal.
        /// </summary>
        public const int EVENT_RANGE_STANDARD = 12;
        /// <summary>
        /// Causa de saída de medida faixa baixa
        /// </summary>
        public const int EVENT_RANGE_LOW_ENTER = 13;
        /// <summary>
        /// Causa de saída de medida faixa baixa
        /// </summary>
        public const int EVENT_RANGE_LOW_REENTER = 14;
        /// <summary>
        /// Causa de evento de violação baixa julgada.
        /// </summary>
        public const int EVENT_RANGE_LOW_EXCEED = 15;
        /// <summary>
        /// Causa de evento de chamada perdida.
        /// </summary>
        public const int CAUSE_MISSING_CALL = 16;
        /// <summary>
        /// Evento de relatório de monitoração.
        /// </summary>
        public const int EVENT_MEASURE_REPORT = 17;
        /// <summary>
        /// Evento de relatório de estatísticas.
        /// </summary>
        public const int EVENT_DAILY_STATUS_REPORT = 18;
        /// <summary>
        /// Evento de relatório de monitoração diario.
        /// </summary>
        public const int EVENT_DAILY_MEASURE_REPORT = 19;
        /// <summary>
        /// Causa de falha de bateria interna
        /// </summary>
        public const int CAUSE_BATTERY_FAILURE = 32;
        /// <summary>
        /// Causa de falha em fonte principal de energia.
        /// </summary>
        public const int CAUSE_MAIN_POWER_FAILURE = 128; 
    }
}
