/*
 * Sampler id constants for each sampler family, plus static conversions between a sampler's id
 * within its family and the slot numbers and masks used by devices, consoles and monitors. Most
 * families restart their numbering at 1, so an id only has meaning together with a sampler type
 * from IPressureSamplerType. Temperature samplers share a device slot range with sensors and sit
 * MAX_SENSORS (6) slots after them. getDeviceSamplerID applies that shift and
 * getPressureAnalogSamplerID removes it, with SamplerUtility converting between slots and masks.
 * The console and monitor methods apply their own offset for each type.
 */
using GalviNia.utility;
using TorneLor.utility;
using GalviNia.message.mask;

namespace GalviNia.message.id
{
    public sealed class IPressureSamplerID
    {
        // digital (acquisition device sample slot range 1 ~ 12)
        public const int DIGITAL_SAMPLER_1 = 1;
        public const int DIGITAL_SAMPLER_2 = 2;
        public const int DIGITAL_SAMPLER_3 = 3;
        public const int DIGITAL_SAMPLER_4 = 4;
        public const int DIGITAL_SAMPLER_5 = 5;
        public const int DIGITAL_SAMPLER_6 = 6;
        public const int DIGITAL_SAMPLER_7 = 7;
        public const int DIGITAL_SAMPLER_8 = 8;
        public const int DIGITAL_SAMPLER_9 = 9;
        public const int DIGITAL_SAMPLER_10 = 10;
        public const int DIGITAL_SAMPLER_11 = 11;
        public const int DIGITAL_SAMPLER_12 = 12;

        // analog sensors
        public const int ANALOG_SENSOR_SAMPLER_1 = 1;
        public const int ANALOG_SENSOR_SAMPLER_2 = 2;
        public const int ANALOG_SENSOR_SAMPLER_3 = 3;
        public const int ANALOG_SENSOR_SAMPLER_4 = 4;
        public const int ANALOG_SENSOR_SAMPLER_5 = 5;
        public const int ANALOG_SENSOR_SAMPLER_6 = 6;

        // analog temperature sensor
        public const int ANALOG_TEMPERATURE_SAMPLER_1 = 1;
        public const int ANALOG_TEMPERATURE_SAMPLER_2 = 2;

        // analog transmitters
        public const int ANALOG_TRANSMITTER_SAMPLER_1 = 1;
        public const int ANALOG_TRANSMITTER_SAMPLER_2 = 2;
        public const int ANALOG_TRANSMITTER_SAMPLER_3 = 3;
        public const int ANALOG_TRANSMITTER_SAMPLER_4 = 4;
        public const int ANALOG_TRANSMITTER_SAMPLER_5 = 5;
        public const int ANALOG_TRANSMITTER_SAMPLER_6 = 6;
        public const int ANALOG_TRANSMITTER_SAMPLER_7 = 7;
        public const int ANALOG_TRANSMITTER_SAMPLER_8 = 8;

        // analog extra
        public const int ANALOG_EXTRA_BATTERY_SAMPLER = 1;
        public const int ANALOG_EXTRA_GSM_CSQ_SAMPLER = 2;
        public const int ANALOG_EXTRA_GSM_DBM_SAMPLER = 3;
        public const int ANALOG_EXTRA_EXTERNAL_BATTERY_SAMPLER = 4;

        // MECi  samplers
        public const int ANALOG_MECI_EXTERNAL_CORRECTOR_TICK_VALUE = 1;
        public const int ANALOG_MECI_EXTERNAL_CORRECTOR_CORRECTED_VALUE = 2;
        public const int ANALOG_MECI_ELRAREX_CORRECTED_VALUE = 3;
        public const int ANALOG_MECI_CORRECTOR_ELRAREX_COMMUNICATION_ERROR = 4;


        // common samplers
        public const int COMMON_POWER_FAILURE = 1;
        public const int COMMON_CORRECTOR_ALARM = 2;
        public const int COMMON_INTERNAL_BATTERY_FAILURE = 3;

        /// <summary>
        /// The GOLEM codes run on from failure causes 1 to 5 into modulator codes 6 to 19 without
        /// restarting.
        /// </summary>
        public const int GOLEM_FailureCauseTARGET_UNREACHED_WITH_PRESSURE_INSIDE_LIMITS = 1;
        public const int GOLEM_FailureCauseTIMEOUT = 2;
        public const int GOLEM_FailureCauseTARGET_UNREACHED_WITH_PRESSURE_OUTSIDE_LIMITS = 3;
        public const int GOLEM_FailureCauseIN_UNDER_OUT = 4; // pressure in is lower than outpressure
        public const int GOLEM_FailureCauseGeneric = 5;

        public const int GOLEM_PressureModulatorTargetPressureValue = 6;
        public const int GOLEM_PressureModulatorActivityCode = 7;
        public const int GOLEM_PressureModulatorMotorFault = 8;
        public const int GOLEM_PressureModulatorMotorLimitUpper = 9;
        public const int GOLEM_PressureModulatorMotorLimitLower = 10;
        public const int GOLEM_PressureModulatorErrPressionZero = 11;
        public const int GOLEM_PressureModulatorErrPressionSensorFailure = 12;
        public const int GOLEM_PressureModulatorSystemRestartBreak = 13;
        public const int GOLEM_PressureModulatorEincoherence = 14;
        public const int GOLEM_PressureModulatorErrFlowTooLow = 15;
        public const int GOLEM_PressureModulatorErrFlowLimitationDenied = 16;
        public const int GOLEM_PressureModulatorStatusRegister = 17;
        public const int GOLEM_PressureModulatorModulationType = 18;
        public const int GOLEM_PressureModulatorLimitationMode = 19;



        public static int getPressureAnalogSamplerID(int? deviceSamplerMaskID, int samplerType)
        {
            // When deviceSamplerMaskID is null the result starts at -1, and for a temperature type
            // the shift below still applies, giving -1 - 6 = -7.
            int samplerID = -1;
            if (deviceSamplerMaskID != null)
            {
                samplerID = SamplerUtility.getSamplerByMask((int)deviceSamplerMaskID);
            }
            // deduce il nuovo secondo pressure analog sampler id (per quel sampletype)
            if (samplerType == IPressureSamplerType.TYPE_TEMPERATURE)
            {
                // Turns a shared device slot back into a temperature id: slot 7 becomes
                // temperature sampler 1 and slot 8 becomes 2. Any other type keeps the slot number
                // unchanged.
                samplerID -= IPressureSamplerType.MAX_SENSORS;
            }
            return samplerID;
        }

        public static int? getDeviceSamplerMaskID(int? samplerID, int? samplerType)
        {
            // The shift to a device slot happens first, and only a non-null slot is converted to a
            // mask; if either argument is null, the result is null.
            int? deviceSamplerMaskID = getDeviceSamplerID(samplerID, samplerType);
            if (deviceSamplerMaskID != null)
            {
                deviceSamplerMaskID = SamplerUtility.getMaskBySampler((int)deviceSamplerMaskID);
            }
            return deviceSamplerMaskID;
        }

        public static int? getDeviceSamplerID(int? samplerID, int? samplerType)
        {
            // Null when either argument is null. Otherwise the result is the id itself, shifted by
            // MAX_SENSORS only for temperature. Example: temperature sampler 2 gives 8, while
            // sensor sampler 2 stays 2.
            int? sampler = null;
            if (samplerID != null && samplerType != null)
            {
                sampler = samplerID;
                switch ((int)samplerType)
                {
                    case IPressureSamplerType.TYPE_TEMPERATURE: sampler += IPressureSamplerType.MAX_SENSORS; break;
                }
            }
            return sampler;
        }

        public static bool areSamePhysicalSampler(int type, int? samplerID, int compareType, int? compareSamplerID)
        {
            bool sameID = CompareUtility.areEquals(samplerID, compareSamplerID);
            bool sameType = CompareUtility.areEquals(type, compareType);
            // Matching type and matching id is the plain case. The switch below runs only when the
            // ids match but the types differ, and it accepts types that are aliases of each other.
            bool sameSampler = sameType && sameID;

            if (!sameSampler && sameID)
            {
                // Aliases are grouped as contact with counter, sensor with contact sensors, and
                // transmitter with contact transmitter and inductive transmitter. Each pair is
                // listed in both directions, so argument order does not change the result.
                // Example: (CONTACT, 3, COUNTER, 3) is true, (SENSOR, 3, TRANSMITTER, 3) is false,
                // and differing ids are always false.
                switch (type)
                {
                    case (IPressureSamplerType.TYPE_CONTACT): sameSampler = compareType == IPressureSamplerType.TYPE_COUNTER; break;
                    case (IPressureSamplerType.TYPE_COUNTER): sameSampler = compareType == IPressureSamplerType.TYPE_CONTACT; break;
                    case (IPressureSamplerType.TYPE_SENSOR): sameSampler = compareType == IPressureSamplerType.TYPE_CONTACT_SENSORS; break;
                    case (IPressureSamplerType.TYPE_CONTACT_SENSORS): sameSampler = compareType == IPressureSamplerType.TYPE_SENSOR; break;
                    case (IPressureSamplerType.TYPE_TRANSMITTER): sameSampler = compareType == IPressureSamplerType.TYPE_CONTACT_TRANSMITTER || compareType == IPressureSamplerType.TYPE_INDUCTIVE_TRANSMITTER; break;
                    case (IPressureSamplerType.TYPE_CONTACT_TRANSMITTER): sameSampler = compareType == IPressureSamplerType.TYPE_TRANSMITTER || compareType == IPressureSamplerType.TYPE_INDUCTIVE_TRANSMITTER; break;
                    case (IPressureSamplerType.TYPE_INDUCTIVE_TRANSMITTER): sameSampler = compareType == IPressureSamplerType.TYPE_TRANSMITTER || compareType == IPressureSamplerType.TYPE_CONTACT_TRANSMITTER; break;
                }
            }

            return sameSampler;
        }

        // methods for converting samplers for monitor and console samplers
        public static int getConsoleMonitorSamplerID(int samplerType, int samplerSequence)
        {
            // The offsets are literals: 20 for contact sensors, 12 for contact transmitter, 6 for
            // temperature and 0 for every other type. They are not tied to the MAX_ constants, and
            // they must stay equal to those in getConsoleMonitorSamplerSequence so that the two
            // methods undo each other.
            int delta = 0;
            switch (samplerType)
            {
                case IPressureSamplerType.TYPE_CONTACT_SENSORS: delta = 20; break;
                case IPressureSamplerType.TYPE_CONTACT_TRANSMITTER: delta = 12; break;
                case IPressureSamplerType.TYPE_TEMPERATURE: delta = 6; break;
            }

            // Example: contact transmitter sequence 15 gives id 3. There is no range check, so a
            // sequence below the offset gives zero or a negative id.
            return samplerSequence - delta;

        }

        // methods for converting samplers for monitor and console samplers
        public static int getConsoleMonitorSamplerSequence(int samplerType, int samplerID)
        {
            // Inverse of getConsoleMonitorSamplerID with the same offsets: contact transmitter id
            // 3 gives sequence 15, and a type with no offset, such as TYPE_SENSOR, returns the id
            // unchanged.
            int delta = 0;
            switch (samplerType)
            {
                case IPressureSamplerType.TYPE_CONTACT_SENSORS: delta = 20; break;
                case IPressureSamplerType.TYPE_CONTACT_TRANSMITTER: delta = 12; break;
                case IPressureSamplerType.TYPE_TEMPERATURE: delta = 6; break;
            }

            return samplerID + delta;

        }
    }
}
