namespace GalviNia.message.id
{
    /// <summary>
    /// Sampler kind codes; 7 to 9 are unused. The MAX constants bound how many samplers each kind
    /// may have.
    /// </summary>
    public class IPressureSamplerType
    {
        public const int TYPE_UNKNOWN = 0;

        /**
         * {@link #TYPE_CONTACT}. 8/12/20 campionamenti
         * <p>
         * Richiede {@link #MAX_DIGITALS}.
         * <p>
         * NON Gestito in maschera parziale (tutti i campionamenti necessari).
         */
        public const int TYPE_CONTACT = 1;

        /**
         * {@link #TYPE_COUNTER} counter signals. 8/12 campionamenti. Alias: contact.
         * <p>
         * Richiede {@link #MAX_DIGITALS}.
         * <p>
         * NON Gestito in maschera parziale (tutti i campionamenti necessari).
         */
        public const int TYPE_COUNTER = 2;

        /**
         * {@link #TYPE_TEMPERATURE}.
         * <p>
         * Richiede {@link #MAX_TEMPERATURES}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_TEMPERATURE = 3;

        /**
         * {@link #TYPE_SENSOR}.
         * <p>
         * Richiede {@link #MAX_SENSORS}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_SENSOR = 4;

        /**
         * {@link #TYPE_TRANSMITTER}.
         * <p>
         * Richiede {@link #MAX_TRANSMITTERS}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_TRANSMITTER = 5;

        /**
         * {@link #TYPE_EXTRA}.
         * <p>
         * Richiede {@link #MAX_EXTRAS}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_EXTRA = 6;

        /**
         * {@link #TYPE_CONTACT_SENSORS} counter signals. 20 campionamenti. Alias: contact_sensors.
         * <p>
         * Richiede {@link #MAX_DIGITALS_WITH_EXPANDER}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_CONTACT_SENSORS = 10;

        /**
         * {@link #TYPE_INDUCTIVE_TRANSMITTER} Inductive pressure sensors. 8 sampling. Alias: inductive_transmitter.
         * <p>
         * Richiede {@link #MAX_TRANSMITTERS}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_INDUCTIVE_TRANSMITTER = 11;

        /**
         * {@link #TYPE_CONTACT_TRANSMITTER} 12 camponamenti. Alias: contact_transmitter.
         * <p>
         * Richiede {@link #MAX_DIGITALS_WITH_EXPANDER}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_CONTACT_TRANSMITTER = 12;

        /**
         * {@link #TYPE_CORRECTOR} MECI sensor sampling. Alias: corrector.
         * <p>
         * Richiede {@link #MAX_CORRECTORS}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_CORRECTOR = 13;

        /**
         * {@link #TYPE_GOLEM} GOLEM (intelligent pressure regulator). Alias: golem.
         * <p>
         * Richiede {@link #MAX_GOLEM}.
         * <p>
         * Gestito in maschera parziale.
         */
        public const int TYPE_GOLEM = 14;

        /**
         * {@link #TYPE_COMMON}.
         * <p>
         * Alias: common.
         * <p>
         * Gestito in SEMPRE maschera.
         */
        public const int TYPE_COMMON = 15;

        // siziione costanti per tipo di sampling ///////////////////////////////////////////////////////
        public const int MAX_DIGITALS = 8;

        /// <summary>
        /// Digital capacity when the expander is present; contact sensors and contact transmitters
        /// require it.
        /// </summary>
        public const int MAX_DIGITALS_WITH_EXPANDER = 12;

        /// <summary>
        /// Also the offset between sensor and temperature device numbers in IPressureSamplerID, so
        /// changing it renumbers every temperature sampler.
        /// </summary>
        public const int MAX_SENSORS = 6;
        public const int MAX_TRANSMITTERS = 8;
        public const int MAX_TEMPERATURES = 2;
        public const int MAX_EXTRAS = 4;
        public const int MAX_CORRECTORS = 6;

        public const int MAX_GOLEM = 20;

        /**
         * MECI: max calibrazioni tavole te.
         */
        public const int MAX_CALIBRATIONS = 8;
    }
}
