namespace GalviNia.message.id
{
    /// <summary>
    ///  Enumerador que define as unidades de tempo de pulso.
    /// </summary>
    public static class IPulseTimeUnit
    {
        /// <summary>
        /// Resolução nenhuma
        /// </summary>
        public const int PULSE_TIME_UNIT_NONE = 0;
        /// <summary>
        /// Resolução em segundos
        /// </summary>
        public const int PULSE_TIME_UNIT_SECONDS = 0;
        /// <summary>
        /// Resolução em minutos
        /// </summary>
        public const int PULSE_TIME_UNIT_MINUTES = 1;
        /// <summary>
        /// Resolução em horas
        /// </summary>
        public const int PULSE_TIME_UNIT_HOURS = 2;
        /// <summary>
        /// Resolução em dias
        /// </summary>
        public const int PULSE_TIME_UNIT_DAYS = 3;
    }
}
