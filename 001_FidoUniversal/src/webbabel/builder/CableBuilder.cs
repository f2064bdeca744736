/*
 * Rebuilds a DeviceItem's sampler layout and configuration from a numeric cable code, shunt
 * ratings, point ids and a set of option bits. getDevice fills in shunt and point defaults and
 * moves any samplers already on the device into a sorted map keyed by sampler id. It then clears
 * the device and lets the cable switch call push helpers. Each helper takes the old sampler with
 * the same id from that map, rewrites its configuration through pushSampler and updateSampler, and
 * adds it back to the device. The option mask is state shared by every level, so it must be set
 * before getDevice runs. Afterwards AC samplers lose their intensive settings and the cycle
 * lengths get defaults.
 */
using System;
using System.Collections.Generic;

using FidoUniversal.webbabel.domain;
using GalviNia.message;
using GalviNia.message.mask;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.utility;

using TorneLor.utility;
using BitMask = GalviNia.message.mask.BitMask;

namespace FidoUniversal.webbabel.builder
{
    public class CableBuilder
    {
        /// <summary>
        /// Option bits for OptionMask, each built with BitMask.getIntBit from its position (1 to 9,
        /// 11, 12 and 14; no constant here uses 10 or 13). Set them before building, because
        /// getDevice, the DDP helpers, pushVoltageSampler, pushSampler and updateSampler all test
        /// them while the layout is being built.
        /// </summary>
        public static readonly int OPTION_INPUT_UNKNOWN1 = BitMask.getIntBit(1);
        public static readonly int OPTION_INPUT_UNKNOWN2 = BitMask.getIntBit(2);
        public static readonly int OPTION_INPUT_UNKNOWN3 = BitMask.getIntBit(3);
        public static readonly int OPTION_INPUT_UNKNOWN_4 = BitMask.getIntBit(4);
        public static readonly int OPTION_INPUT_UNKNOWN_5 = BitMask.getIntBit(5);
        public static readonly int OPTION_ACTIVATE_IOFF_24H = BitMask.getIntBit(6);
        public static readonly int OPTION_EXCLUDE_DDP_AC = BitMask.getIntBit(7);
        public static readonly int OPTION_GARRITIX = BitMask.getIntBit(8);
        public static readonly int OPTION_ACTIVATE_OFF_SAMPLER = BitMask.getIntBit(9);
        public static readonly int OPTION_ALWAYS_CONNECTED_OPERATIVE_MODE = BitMask.getIntBit(11);
        public static readonly int OPTION_INVERTED_COUPON_ON_CURRENT = BitMask.getIntBit(12);
        public static readonly int OPTION_G4C_IBK = BitMask.getIntBit(14);

        /// <summary>
        /// Holds this builder's option bits. Every device built by the same instance sees the same
        /// options until the mask is changed through setMaskBit or the OptionMask setter.
        /// </summary>
        private readonly BitMask optionMask = new BitMask();

        public CableBuilder()
        {
        }

        /// <summary>
        /// Tests options with the same BitMask check that getDevice and the helpers use internally,
        /// so a caller can see an option exactly as the build will see it.
        /// </summary>
        public virtual bool isAlmostOneBitSet(int bitmask)
        {
            return optionMask.isAlmostOneBitSet(bitmask);
        }

        public virtual bool areBitsSet(int bitmask)
        {
            return optionMask.areBitsSet(bitmask);
        }

        /// <summary>
        /// Sets or clears only the given option bits and leaves the others as they are. The
        /// OptionMask setter below instead replaces the whole mask in one step.
        /// </summary>
        public virtual void setMaskBit(int bitmask, bool set)
        {
            optionMask.setMaskBit(bitmask, set);
        }

        /// <summary>
        /// Raw integer view of all option bits, useful for saving and restoring the complete set at
        /// once.
        /// </summary>
        public virtual int OptionMask
        {
            get
            {
                return optionMask.Mask;
            }
            set
            {
                this.optionMask.Mask = value;
            }
        }

        /// <summary>
        /// Convenience overload that always enables the PBT samplers and passes ac as true. With
        /// it, the G2O cables get their AC channels, except cable 306, which ignores the flag.
        /// </summary>
        public virtual DeviceItem getDevice(DeviceItem device, int cable, int? shuntMilliAmpere, int? shuntMilliVoltage, int? shunt2MilliAmpere, int? shunt2MilliVoltage, int? shunt3MilliAmpere, int? shunt3MilliVoltage, params int?[] points)
        {
            return getDevice(device, cable, true, shuntMilliAmpere, shuntMilliVoltage, shunt2MilliAmpere, shunt2MilliVoltage, shunt3MilliAmpere, shunt3MilliVoltage, true, points);
        }

        /// <summary>
        /// Builds the device for one cable code, in a fixed order. It defaults missing shunt
        /// values, reads the point ids and applies per-cable shunt overrides. It then stores shunts
        /// and operative mode, moves the old samplers into a map and runs the cable switch. Last,
        /// it tidies AC samplers and cycle lengths. The device passed in is changed in place and
        /// returned. ac only matters for the G2O cables 300 to 313, and enablePbt only for the
        /// cases that test it.
        /// </summary>
        public virtual DeviceItem getDevice(DeviceItem device, int cable, bool enablePbt, int? shuntMilliAmpereN, int? shuntMilliVoltageN, int? shunt2MilliAmpereN, int? shunt2MilliVoltageN, int? shunt3MilliAmpereN, int? shunt3MilliVoltageN, bool ac, params int?[] points)
        {
            // Missing first-shunt values default to 60 mV and 15000 mA. With 15000 mA,
            // calculateShuntUpper later gives 15 - 2 = 13 and getRealShuntUpper gives 15.
            if (shuntMilliVoltageN == null)
            {
                shuntMilliVoltageN = 60;
            }

            if (shuntMilliAmpereN == null)
            {
                shuntMilliAmpereN = 15000;
            }

            // Cables with more shunts give the second and third shunt the same 60 mV / 15000 mA
            // defaults. The ?? fallbacks just below apply those same defaults for every other
            // cable, so all three shunts always end up with a value.
            if (ICable.hasMoreShunt(cable))
            {
                if (shunt2MilliVoltageN == null)
                {
                    shunt2MilliVoltageN = 60;
                }

                if (shunt2MilliAmpereN == null)
                {
                    shunt2MilliAmpereN = 15000;
                }

                if (shunt3MilliVoltageN == null)
                {
                    shunt3MilliVoltageN = 60;
                }

                if (shunt3MilliAmpereN == null)
                {
                    shunt3MilliAmpereN = 15000;
                }
            }

            int shuntMilliVoltage = shuntMilliVoltageN.Value;
            int shuntMilliAmpere = shuntMilliAmpereN.Value;
            int shunt2MilliVoltage = shunt2MilliVoltageN ?? 60;
            int shunt2MilliAmpere = shunt2MilliAmpereN ?? 15000;

            int shunt3MilliVoltage = shunt3MilliVoltageN ?? 60;
            int shunt3MilliAmpere = shunt3MilliAmpereN ?? 15000;

            // A null device is replaced by a new DeviceItem here. Every later step writes into
            // this object, which is also the return value.
            device = device ?? new DeviceItem();

            // DeviceID is read here and written back unchanged before the layout is built, so an
            // existing device keeps its id.
            int? deviceID = device.DeviceID;
            int? pointID = null;
            int? pointIDPressure = null;
            int? pointIDCounter = null;
            // With null or empty points, all three ids stay null. Otherwise points[1] and
            // points[3] fall back to points[0]. Example: points {4, null, 9, 12} gives pointID 4,
            // pressure point 4 and counter point 12. A null points[0] makes both fallbacks null as
            // well. points[2] is read only by cables 11 and 400, which hand the whole array on.
            if ((points != null) && (points.Length > 0))
            {
                pointID = points[0];

                if ((points.Length > 1) && (points[1] != null))
                {
                    pointIDPressure = points[1];
                }
                else
                {
                    pointIDPressure = pointID;
                }

                if ((points.Length > 3) && (points[3] != null))
                {
                    pointIDCounter = points[3];
                }
                else
                {
                    pointIDCounter = pointID;
                }
            }

            // These cables ignore the caller's first-shunt values. Cables 5, 9, 10, 19, 303 and
            // 314 force 60 mA and 60 mV. Cables 4, 11, 301, 305, 306 and 313 force 0, which makes
            // calculateShuntUpper and getRealShuntUpper fall back to 25. The overridden values are
            // also the ones stored on the device below.
            switch (cable)
            {
                case 5:
                case 9:
                case 10:
                case 19:
                case 303:
                case 314:
                    shuntMilliAmpere = 60;
                    shuntMilliVoltage = 60;
                    break;
                case 4:
                case 11:
                case 301:
                case 305:
                case 306:
                case 313:
                    shuntMilliAmpere = 0;
                    shuntMilliVoltage = 0;
                    break;
            }

            device.DeviceID = deviceID;
            // Cable must be assigned before any sampler is pushed, because pushVoltageSampler
            // reads device.Cable.Value and updateSampler reads device.Cable.
            device.Cable = cable;

            device.ShuntMilliAmpere = shuntMilliAmpere;
            device.ShuntMilliVoltage = shuntMilliVoltage;
            device.Shunt2MilliAmpere = shunt2MilliAmpere;
            device.Shunt2MilliVoltage = shunt2MilliVoltage;

            device.Shunt3MilliAmpere = shunt3MilliAmpere;
            device.Shunt3MilliVoltage = shunt3MilliVoltage;

            // Operative mode is 1 for battery-mode cables and 3 otherwise.
            // OPTION_ALWAYS_CONNECTED_OPERATIVE_MODE forces 3, and OPTION_G4C_IBK overrides both
            // cases with 2, whatever the cable.
            bool batteryModeDevice = ICable.isBatteryMode(cable);
            if (optionMask.isAlmostOneBitSet(OPTION_ALWAYS_CONNECTED_OPERATIVE_MODE))
            {
                batteryModeDevice = false;
            }

            device.Configuration.OperativeMode = (batteryModeDevice ? 1 : 3);
            if (optionMask.isAlmostOneBitSet(OPTION_G4C_IBK))
            {
                device.Configuration.OperativeMode = 2;
            }

            // Old samplers are indexed by SamplerID so each push helper can reuse the SamplerItem
            // and configuration object with that id. Fields this builder does not assign keep
            // their earlier values. After clearSamplers, only the ids the chosen cable pushes
            // again end up on the device. For duplicate ids the last sampler listed wins, and a
            // null SamplerID makes the SortedDictionary indexer throw.
            IDictionary<int?, SamplerItem> samplers = new SortedDictionary<int?, SamplerItem>();
            if (device.hasSamplers())
            {
                foreach (SamplerItem sampler in device.ListSamplers)
                {
                    samplers[sampler.SamplerID] = sampler;
                }

                device.clearSamplers();
            }

            // shuntUpper (mA / 1000 truncated, minus 2) is the upper bound for most DC ampere
            // samplers, and shunt2Upper is the same for the second shunt. realShuntUpper drops the
            // minus 2 and gives the symmetric bounds of cables 126, 127 and 128. Example: 15000 mA
            // gives 13 and 15.
            int shuntUpper = calculateShuntUpper(shuntMilliAmpere);
            int shunt2Upper = calculateShuntUpper(shunt2MilliAmpere);
            int realShuntUpper = getRealShuntUpper(shuntMilliAmpere);

            getRealShuntUpper(shuntMilliAmpere);

            // Marks a cable code with no layout; only the default branch sets it.
            bool empty = false;
            // Each case pushes the sampler layout of one cable code; the numeric arguments are
            // sampler ids, alarm bounds and unit codes, passed on as they are. Wherever
            // activateIoffSampler follows a push, it must come after that push, because it looks
            // the sampler up on the device rather than in the map.
            switch (cable)
            {
                // DDP pair on ids 1 and 2, first-shunt ampere sampler on id 3 bounded
                // 0..shuntUpper, and a voltage sampler on id 5 bounded 0..48.
                case 1:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 5, false, 0, 48, 1, pointID);
                    break;
                // Cables 12 and 14 share this layout. Only cable 12 adds the PBT voltage sampler
                // on id 5, and only when enablePbt is true.
                case 12:
                case 14:
                    pushAmpereSampler(device, samplers, 1, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 48, 1, pointID);
                    pushPipelineDDP(device, samplers, 7, false, pointID);
                    if ((cable != 14) && (enablePbt))
                    {
                        pushPipelinePBT(device, samplers, 5, pointID);
                    }
                    break;
                case 24:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 48, 1, pointID);
                    pushPipelinePBT(device, samplers, 5, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    break;
                case 25:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushPipelinePBT(device, samplers, 3, pointID);
                    pushAmpereSampler(device, samplers, 5, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 4, pointID);
                    pushVoltageSampler(device, samplers, 7, false, 0, 48, 5, pointID);
                    break;
                // The voltage samplers on ids 3 and 4 carry units 16 and 17, which
                // pushVoltageSampler reads on input 3 (full scale 100) rather than the default
                // input 1.
                case 20:
                    pushAmpereSampler(device, samplers, 1, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 48, 16, pointID);
                    pushVoltageSampler(device, samplers, 4, false, 0, 5, 17, pointID);
                    pushPipelineDDP(device, samplers, 7, false, pointID);
                    if ((cable != 14) && (enablePbt))
                    {
                        pushPipelinePBT(device, samplers, 5, pointID);
                    }
                    break;
                // The id-4 ampere sampler uses a fixed upper bound of 5 instead of shuntUpper,
                // while still taking the first shunt's ratings.
                case 15:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 20, pointID);
                    pushAmpereSampler(device, samplers, 4, false, 0, 5, shuntMilliVoltage, shuntMilliAmpere, 21, pointID);
                    pushVoltageSampler(device, samplers, 5, false, 0, 48, 16, pointID);
                    pushVoltageSampler(device, samplers, 6, false, 0, 5, 17, pointID);
                    break;
                case 2:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushVoltageSampler(device, samplers, 5, false, 0, 48, 5, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 4, pointID);
                    break;
                // Both ampere samplers have bounds 0..0, so updateSampler writes the same ADC
                // value for their down and up ranges.
                case 17:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 20, pointID);
                    pushAmpereSampler(device, samplers, 4, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 21, pointID);
                    break;
                case 13:
                    pushAmpereSampler(device, samplers, 1, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 4, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 48, 5, pointID);
                    pushPipelineDDP(device, samplers, 7, false, pointID);
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, 5, pointID);
                    }
                    break;
                case 3:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 10, pointID);
                    break;
                case 4:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    break;
                case 5:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushPipelinePBT(device, samplers, true, false, pointID);
                    break;
                case 16:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 20, pointID);
                    pushAmpereSampler(device, samplers, 4, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 21, pointID);
                    break;
                // Cables 6 and 7 take the enter pair on ids 1 and 2 and an ampere sampler on id 3.
                // The exit pair goes on ids 7 and 8, because ampereProbeta is false, and uses the
                // pressure point. The optional PBT adds only its voltage sampler on id 5, since
                // its ampere probe is off.
                case 6:
                case 7:
                    pushPipelineEnterDDP(device, samplers, pointID);
                    pushPipelineAmpereIc(device, samplers, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointID);
                    pushPipelineExitDDP(device, samplers, false, pointIDPressure);
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, false, false, pointID);
                    }
                    break;
                // The PBT call uses the ampere probe without AC, so it adds the voltage sampler on
                // id 5 and an off-cycle ampere sampler with unit 8 on id 7.
                case 8:
                    pushPipelineAmpereIc(device, samplers, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointID);
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, true, false, pointID);
                    }
                    break;
                case 18:
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, true, false, pointID);
                    }
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 18, pointID);
                    pushAmpereSampler(device, samplers, 4, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 19, pointID);
                    break;
                // Passing true moves the exit pair to ids 3 and 4, which leaves id 7 free for the
                // PBT ampere sampler.
                case 9:
                    pushPipelineEnterDDP(device, samplers, pointID);
                    pushPipelineExitDDP(device, samplers, true, pointIDPressure);
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, true, false, pointID);
                    }
                    break;
                // Same ids as cable 9, but the second pair comes from pushPipelineExternDDP with
                // units 88 and 89 and uses the pressure point.
                case 10:
                    pushPipelineEnterDDP(device, samplers, pointID);
                    pushPipelineExternDDP(device, samplers, true, pointIDPressure);
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, true, false, pointID);
                    }
                    break;
                // Cable 11 spreads four DDP pairs over ids 1 to 8, one point per pair from the
                // points array. Cable 23 uses only the first two pairs and adds ampere samplers on
                // ids 5 and 7, the second one rated from the second shunt.
                case 11:
                    pushFreeDDP(device, samplers, false, points);
                    break;
                case 23:
                    pushFreeDDP(device, samplers, true, points);
                    points = adjustPoints(points);
                    pushAmpereSampler(device, samplers, 5, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 58, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shunt2Upper, shunt2MilliVoltage, shunt2MilliAmpere, 59, pointID);
                    break;
                // Explicit ids put the PBT voltage sampler on id 3 and its off-cycle ampere
                // sampler on id 7.
                case 19:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushPipelinePBT(device, samplers, true, false, 3, 7, pointID);
                    break;
                // Ids 8 and 10 get fixed full-scale/limit pairs, 100000 with 8388607 on input 0
                // and 1000 with 1000 on input 1, and both have alarm bounds 0..0.
                case 21:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 5, false, 0, 48, 1, pointID);
                    pushSamplerIN(device, samplers, 8, 0, 100000, 8388607, 0, 0, 82, pointID);

                    pushSamplerIN(device, samplers, 10, 1, 1000, 1000, 0, 0, 84, pointID);
                    break;
                // Same ids as cable 1, but the ampere sampler goes through
                // pushMarvicAmpereSampler. That uses input 1, so updateSampler starts from a full
                // scale of 20 rather than the device partition scale.
                case 22:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushMarvicAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 5, false, 0, 48, 1, pointID);
                    break;
                // Cables 200 to 207 each map four samplers onto ids 1 to 4 or 5 to 8, with bounds
                // 0..0. Ampere units alternate 20/21 and voltage units alternate 6/9. Cables 201
                // to 203 share one layout, and so do 205 to 207.
                case 200:
                    pushAmpereSampler(device, samplers, 1, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 20, pointID);
                    pushAmpereSampler(device, samplers, 2, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 21, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 20, pointID);
                    pushAmpereSampler(device, samplers, 4, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 21, pointID);
                    break;
                case 201:
                    pushVoltageSampler(device, samplers, 1, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 2, false, 0, 0, 9, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 4, false, 0, 0, 9, pointID);
                    break;
                case 202:
                    pushVoltageSampler(device, samplers, 1, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 2, false, 0, 0, 9, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 4, false, 0, 0, 9, pointID);
                    break;
                case 203:
                    pushVoltageSampler(device, samplers, 1, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 2, false, 0, 0, 9, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 4, false, 0, 0, 9, pointID);
                    break;
                case 204:
                    pushAmpereSampler(device, samplers, 5, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 20, pointID);
                    pushAmpereSampler(device, samplers, 6, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 21, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 20, pointID);
                    pushAmpereSampler(device, samplers, 8, false, 0, 0, shuntMilliVoltage, shuntMilliAmpere, 21, pointID);
                    break;
                case 205:
                    pushVoltageSampler(device, samplers, 5, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 6, false, 0, 0, 9, pointID);
                    pushVoltageSampler(device, samplers, 7, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 8, false, 0, 0, 9, pointID);
                    break;
                case 206:
                    pushVoltageSampler(device, samplers, 5, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 6, false, 0, 0, 9, pointID);
                    pushVoltageSampler(device, samplers, 7, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 8, false, 0, 0, 9, pointID);
                    break;
                case 207:
                    pushVoltageSampler(device, samplers, 5, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 6, false, 0, 0, 9, pointID);
                    pushVoltageSampler(device, samplers, 7, false, 0, 0, 6, pointID);
                    pushVoltageSampler(device, samplers, 8, false, 0, 0, 9, pointID);
                    break;
                case 101:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 7, false, 0, 48, 1, pointID);
                    break;
                // With enablePbt, the PBT voltage sampler on id 5 is pushed before the DDP pair
                // and fills the gap between the ampere sampler on 3 and the voltage sampler on 7.
                case 102:
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, 5, pointID);
                    }
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 4, pointID);
                    pushVoltageSampler(device, samplers, 7, false, 0, 48, 5, pointID);
                    break;
                // The PBT set uses ids 3 and 5 so that the exit pair can keep ids 7 and 8.
                case 100:
                    pushPipelineEnterDDP(device, samplers, pointID);
                    pushPipelineExitDDP(device, samplers, false, pointIDPressure);
                    if (enablePbt)
                    {
                        pushPipelinePBT(device, samplers, true, false, 3, 5, pointID);
                    }
                    break;
                // Cables 120 and 125 share one layout: a DDP pair with units 70/71 on ids 1 and 2,
                // the G2D PBT samplers on ids 3 and 5, an ampere sampler on 7 and a voltage
                // sampler on 9. There is no id 6, because ac is false.
                case 120:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 70, 71);
                    pushG2DPipelinePBT(device, samplers, true, false, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 9, false, 0, 48, 1, pointID);
                    break;
                case 125:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 70, 71);
                    pushG2DPipelinePBT(device, samplers, true, false, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 9, false, 0, 48, 1, pointID);
                    break;
                case 121:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 70, 71);
                    pushPipelineAmpereIc(device, samplers, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointID);
                    break;
                // Two DDP pairs (ids 1–2 with units 74/75 and ids 7–8 with units 70/71) surround
                // the G2D PBT samplers on 3 and 5.
                case 122:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 74, 75);
                    pushG2DPipelinePBT(device, samplers, true, false, pointID);
                    pushPipelineDDP(device, samplers, 7, false, pointID, 70, 71);
                    break;
                case 123:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 74, 75);
                    pushG2DPipelinePBT(device, samplers, true, false, pointID);
                    break;
                // A second DDP pair on ids 9 and 10 with units 85/86 follows the ampere sampler
                // with unit 87 on id 7.
                case 124:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 70, 71);
                    pushG2DPipelinePBT(device, samplers, true, false, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 87, pointID);
                    pushPipelineDDP(device, samplers, 9, false, pointID, 85, 86);
                    break;
                // Cables 126 to 129 use the flux DDP pair. Cables 126 to 128 give the main ampere
                // sampler symmetric bounds from -realShuntUpper to realShuntUpper, which is
                // -15..15 for 15000 mA. Cable 126 rates its id-3 ampere sampler from the second
                // shunt, while 129 rates it from the first.
                case 127:
                    pushPipelineDDPFlux(device, samplers, 1, false, pointID, 70, 71);
                    pushVoltageSampler(device, samplers, 5, true, -1.5, -0.95, 72, pointID);
                    pushAmpereSampler(device, samplers, 7, false, -realShuntUpper, realShuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 9, false, -100.0, 30.0, 1, pointID);
                    break;
                case 126:
                    pushPipelineDDPFlux(device, samplers, 1, false, pointID, 70, 71);
                    pushAmpereSampler(device, samplers, 3, false, -100.0, 0.1, shunt2MilliVoltage, shunt2MilliAmpere, 4, pointID);
                    pushVoltageSampler(device, samplers, 5, true, -1.5, -0.95, 72, pointID);
                    pushAmpereSampler(device, samplers, 7, false, -realShuntUpper, realShuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 9, false, -100.0, 30.0, 1, pointID);
                    break;
                case 129:
                    pushPipelineDDPFlux(device, samplers, 1, false, pointID, 70, 71);
                    pushAmpereSampler(device, samplers, 3, false, -100.0, 0.1, shuntMilliVoltage, shuntMilliAmpere, 4, pointID);
                    pushVoltageSampler(device, samplers, 5, true, -1.5, -0.95, 72, pointID);
                    pushVoltageSampler(device, samplers, 9, false, -100.0, 30.0, 1, pointID);
                    break;
                // The id-5 ampere sampler has a fixed 60 mV / 60 mA rating, bounds -0.05..0 and is
                // pushed off-cycle. A second flux DDP pair on ids 9 and 10 follows.
                case 128:
                    pushPipelineDDPFlux(device, samplers, 1, false, pointID, 70, 71);
                    pushVoltageSampler(device, samplers, 3, true, -1.5, -0.95, 72, pointID);
                    pushAmpereSampler(device, samplers, 5, true, -0.05, 0, 60, 60, 73, pointID);
                    pushAmpereSampler(device, samplers, 7, false, -realShuntUpper, realShuntUpper, shuntMilliVoltage, shuntMilliAmpere, 87, pointID);
                    pushPipelineDDPFlux(device, samplers, 9, false, pointID, 85, 86);
                    break;
                // The id-3 ampere sampler is rated from the second shunt with unit 77, and the PBT
                // voltage sampler here is bounded -3.5..-0.85.
                case 130:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 74, 75);
                    pushAmpereSampler(device, samplers, 3, false, 0, shunt2Upper, shunt2MilliVoltage, shunt2MilliAmpere, 77, pointID);
                    pushVoltageSampler(device, samplers, 5, true, -3.5, -0.85, 72, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 9, false, 0, 48, 1, pointID);
                    break;
                // Cables 133, 131, 132 and 135 share ids 1 to 6: a DDP pair, a PBT voltage sampler
                // on 3, and ampere samplers on 5 and 6 with a fixed 60 mV / 60 mA rating.
                // activateIoffSampler then sets only IntensiveFlags on id 5 to 3. The Flags
                // written as active by updateSampler stay as they were.
                case 133:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 74, 75);
                    pushVoltageSampler(device, samplers, 3, true, -3.5, -0.85, 72, pointID);
                    pushAmpereSampler(device, samplers, 5, false, 0, 0.05, 60, 60, 73, pointID);
                    activateIoffSampler(device, true, 5);
                    pushAmpereSampler(device, samplers, 6, false, 0, 0.05, 60, 60, 80, pointID);
                    pushAmpereSampler(device, samplers, 8, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 79, pointID);
                    pushVoltageSampler(device, samplers, 10, false, 0, 48, 78, pointID);
                    break;
                case 131:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 74, 75);
                    pushVoltageSampler(device, samplers, 3, true, -3.5, -0.85, 72, pointID);
                    pushAmpereSampler(device, samplers, 5, false, 0, 0.05, 60, 60, 73, pointID);
                    activateIoffSampler(device, true, 5);
                    pushAmpereSampler(device, samplers, 6, false, 0, 0.05, 60, 60, 80, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 11, pointID);
                    pushPipelineDDP(device, samplers, 9, false, pointID, 70, 71);
                    break;
                case 132:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 74, 75);
                    pushVoltageSampler(device, samplers, 3, true, -3.5, -0.85, 72, pointID);
                    pushAmpereSampler(device, samplers, 5, false, 0, 0.05, 60, 60, 73, pointID);
                    activateIoffSampler(device, true, 5);
                    pushAmpereSampler(device, samplers, 6, false, 0, 0.05, 60, 60, 80, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 4, pointID);
                    pushVoltageSampler(device, samplers, 9, false, 0, 48, 5, pointID);
                    break;
                // Every unit here (30 to 34, 76, 96) differs from the other DDP cables. The second
                // shunt rates id 3 and the first shunt rates id 7.
                case 134:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 30, 31);
                    pushAmpereSampler(device, samplers, 3, false, 0, shunt2Upper, shunt2MilliVoltage, shunt2MilliAmpere, 76, pointID);
                    pushVoltageSampler(device, samplers, 5, true, -3.5, -0.85, 34, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 96, pointID);
                    pushPipelineDDP(device, samplers, 9, false, pointID, 32, 33);
                    break;
                case 135:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 74, 75);
                    pushVoltageSampler(device, samplers, 3, true, -3.5, -0.85, 72, pointID);
                    pushAmpereSampler(device, samplers, 5, false, 0, 0.05, 60, 60, 73, pointID);
                    activateIoffSampler(device, true, 5);
                    pushAmpereSampler(device, samplers, 6, false, 0, 0.05, 60, 60, 80, pointID);
                    pushPipelineDDP(device, samplers, 7, false, pointID, 30, 31);
                    pushPipelineDDP(device, samplers, 9, false, pointID, 32, 33);
                    break;
                // The DDP pair sits on ids 7 and 8, and its DC sampler is made off-cycle
                // afterwards. The ground pair lands on id 5 (DC, unit 95) and id 6 (unit 92).
                case 140:
                    pushAmpereSampler(device, samplers, 1, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    pushVoltageSampler(device, samplers, 3, false, 0, 48, 1, pointID);
                    pushPipelineDDP(device, samplers, 7, false, pointID);
                    activateIoffSampler(device, true, 7);
                    pushVoltageGroundAc(device, samplers, 6, pointID, true);
                    break;
                case 141:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    activateIoffSampler(device, true, 1);
                    pushVoltageGroundAc(device, samplers, 4, pointID, true);
                    break;
                // pushAmperePCR fills ids 1 and 2, the ground pair fills 3 and 4, and the DDP pair
                // goes on 7 and 8, with off-cycle set on 7 after it has been pushed.
                case 142:
                    pushAmperePCR(device, samplers, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointID, true);
                    pushVoltageGroundAc(device, samplers, 4, pointID, true);
                    pushPipelineDDP(device, samplers, 7, false, pointID);
                    activateIoffSampler(device, true, 7);
                    break;
                // pushTPipelinePBT with AC puts the voltage sampler on 5, an active ampere sampler
                // on 7 and a unit-93 ampere sampler on 8.
                case 143:
                    pushPipelineDDP(device, samplers, 1, false, pointID);
                    activateIoffSampler(device, true, 1);
                    pushTPipelinePBT(device, samplers, true, true, 5, 7, pointID);
                    break;
                // The G2O cables pass the caller's ac flag, so their AC channel on id 2 appears
                // only when ac is true.
                case 300:
                case 311:
                    pushG2OPipelineDDP(device, samplers, 1, false, pointID, ac);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 2, pointID);
                    break;
                case 301:
                    pushG2OPipelineDDP(device, samplers, 1, false, pointID, ac);
                    break;
                case 313:
                    pushG2OPipelineDDP4(device, samplers, 1, false, pointID, ac);
                    break;
                case 310:
                    pushG2OPipelineDDP(device, samplers, 1, false, pointID, ac);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 10, pointID);
                    break;
                // Both pairs use pointID. Cables 6, 7, 9 and 100 differ here: they give their exit
                // pair the pressure point.
                case 302:
                case 309:
                    pushG2OPipelineEnterDDP(device, samplers, pointID, ac);
                    pushG2OPipelineExitDDP(device, samplers, true, pointID, ac);
                    break;
                case 307:
                    pushG2OPipelineDDP(device, samplers, 1, false, pointID, ac);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 11, pointID);
                    break;
                case 308:
                    pushG2OPipelineDDP1(device, samplers, 1, false, pointID, ac);
                    pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 169, pointID);
                    break;
                case 303:
                    pushG2OPipelineDDP(device, samplers, 1, false, pointID, ac);
                    pushPipelinePBT(device, samplers, 3, pointID);
                    break;
                case 304:
                    pushVoltageSampler(device, samplers, 1, false, 0, 48, 1, pointID);
                    break;
                case 312:
                    pushVoltageSampler(device, samplers, 1, false, 0, 48, 5, pointID);
                    break;
                case 305:
                    pushG2OPipelineDDP(device, samplers, 1, false, pointID, ac);
                    break;
                // Cable 306 always passes false, so it never gets an AC channel on id 2, whatever
                // the caller passes.
                case 306:
                    pushG2OPipelineDDP(device, samplers, 1, false, pointID, false);
                    pushPipelinePBT(device, samplers, 3, pointID);
                    break;
                case 314:
                    pushVoltageSampler(device, samplers, 1, true, -3.5, -0.85, 7, pointID);
                    pushAmpereSampler(device, samplers, 3, false, 0, 0.05, 60, 60, 8, pointID);
                    break;
                // ensureG4CIbkConfiguration changes ids 1, 3, 5 and 6 on the device, so it must
                // run after the pushes above. The operative mode 2 for this option was already set
                // earlier, whatever the cable.
                case 150:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 6, 9);
                    pushG4EPipelinePBT(device, samplers, true, pointID);
                    pushG4EPower(device, samplers, 1, 2, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointID);
                    if (optionMask.isAlmostOneBitSet(OPTION_G4C_IBK))
                    {
                        ensureG4CIbkConfiguration(device, cable);
                    }
                    break;
                case 151:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 6, 9);
                    pushAmpereSampler(device, samplers, 3, false, 0, shunt2Upper, shunt2MilliVoltage, shunt2MilliAmpere, 4, pointID);
                    pushVoltageSampler(device, samplers, 5, true, -3.5, -0.85, 7, pointID);
                    pushG4EPower(device, samplers, 1, 2, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointID);
                    break;
                case 152:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 6, 9);
                    pushG4EPipelinePBT(device, samplers, true, pointID);
                    pushG4EPower(device, samplers, 5, 4, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointID);
                    break;
                case 153:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 6, 9);
                    pushG4EPipelinePBT(device, samplers, true, pointID);
                    pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 11, pointID);
                    pushPipelineDDP(device, samplers, 9, false, pointID, 52, 53);
                    break;
                case 154:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 6, 9);
                    pushG4EPipelinePBT(device, samplers, true, pointID);
                    pushPipelineDDP(device, samplers, 7, false, pointID, 52, 53);
                    pushPipelineDDP(device, samplers, 9, false, pointID, 54, 55);
                    break;
                // The PCR samplers use the counter point, which is points[3] or, failing that,
                // pointID.
                case 155:
                    pushPipelineDDP(device, samplers, 1, false, pointID, 6, 9);
                    pushG4EPipelinePBT(device, samplers, true, pointID);
                    pushG4EPcr(device, samplers, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, pointIDCounter, true);
                    break;
                // Cable 400 passes the raw points array, because pushTeaPressure does its own null
                // filling over six slots.
                case 400:
                    pushTeaPressure(device, samplers, points);
                    break;
                default:
                    empty = true;
                    break;
            }

            // Clearing again guarantees that an unknown cable returns a device with no samplers,
            // even when the device started with none and the first clear was skipped.
            if (empty)
            {
                device.clearSamplers();
            }

            // Every sampler whose id ISamplerID.isAC accepts has its intensive flags, length, time
            // and repeat cleared. Off-cycle settings from pushSampler, activateIoffSampler or
            // ensureG4CIbkConfiguration therefore never remain on AC ids.
            if (device.hasSamplers())
            {
                foreach (SamplerItem sampler in device.ListSamplers)
                {
                    SamplerConfiguration configuration = sampler.Configuration;
                    if (ISamplerID.isAC(sampler.SamplerID))
                    {
                        configuration.IntensiveFlags = 0;
                        configuration.IntensiveLength = 0;
                        configuration.IntensiveTime = null;
                        configuration.IntensiveRepeat = null;
                    }
                }
            }

            // Cycle lengths are filled only when null or not positive: CycleOff becomes 3 and
            // CycleOn 27. Positive values already on the device are kept.
            if ((device.Configuration.CycleOff == null) || (device.Configuration.CycleOff <= 0))
            {
                device.Configuration.CycleOff = 3;
            }

            if ((device.Configuration.CycleOn == null) || (device.Configuration.CycleOn <= 0))
            {
                device.Configuration.CycleOn = 27;
            }

            return device;
        }

        /// <summary>
        /// Example: 15000 mA gives 15000 / 1000.0 = 15.0, then 15 - 2 = 13. 15999 also truncates to
        /// 15 and gives 13. Null, zero or a negative value gives 25.
        /// </summary>
        private int calculateShuntUpper(int? shuntMilliAmpere)
        {
            int shuntUpper = 25;

            if ((shuntMilliAmpere != null) && (shuntMilliAmpere > 0))
            {
                shuntUpper = ((int)(shuntMilliAmpere / 1000.0)) - 2;
            }

            return shuntUpper;
        }

        /// <summary>
        /// Same as calculateShuntUpper without the minus 2: 15000 mA gives 15, and a non-positive
        /// or null value gives 25.
        /// </summary>
        private int getRealShuntUpper(int? shuntMilliAmpere)
        {
            int shuntUpper = 25;

            if ((shuntMilliAmpere != null) && (shuntMilliAmpere > 0))
            {
                shuntUpper = (int)(shuntMilliAmpere / 1000.0);
            }

            return shuntUpper;
        }

        /// <summary>
        /// Fixed placement: one first-shunt ampere sampler on id 3 with unit 11, bounded
        /// 0..shuntUpper.
        /// </summary>
        private void pushPipelineAmpereIc(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int shuntUpper, int shuntMilliVoltage, int shuntMilliAmpere, int? pointID)
        {
            pushAmpereSampler(device, samplers, 3, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 11, pointID);
        }

        /// <summary>
        /// Default ids: the PBT voltage sampler on 5 and the ampere probe on 7.
        /// </summary>
        private void pushPipelinePBT(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, bool ac, int? pointID)
        {
            pushPipelinePBT(device, samplers, ampereProbeta, ac, 5, 7, pointID);
        }

        /// <summary>
        /// The PBT voltage sampler is always pushed off-cycle, bounded -3.5..-0.85. Without AC, the
        /// ampere probe is off-cycle with unit 8 on ipSampler. With AC it stays on with unit 18,
        /// and a second ampere sampler with unit 19 always goes on id 8, whatever ipSampler is.
        /// </summary>
        private void pushPipelinePBT(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, bool ac, int? pbtSampler, int? ipSampler, int? pointID)
        {
            pushVoltageSampler(device, samplers, pbtSampler, true, -3.5, -0.85, 7, pointID);

            if (ampereProbeta)
            {
                bool ioff = !ac;
                pushAmpereSampler(device, samplers, ipSampler, ioff, 0, 0.05, 60, 60, (ac ? 18 : 8), pointID);

                if (ac)
                {
                    pushAmpereSampler(device, samplers, 8, false, 0, 0.05, 60, 60, 19, pointID);
                }
            }
        }

        /// <summary>
        /// Differs from pushPipelinePBT in two ways: the voltage sampler's IntensiveFlags are reset
        /// to 0 right after it is pushed, and the ampere unit stays 8 with or without AC. The extra
        /// AC ampere sampler on id 8 uses unit 93.
        /// </summary>
        private void pushTPipelinePBT(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, bool ac, int? pbtSampler, int? ipSampler, int? pointID)
        {
            pushVoltageSampler(device, samplers, pbtSampler, true, -3.5, -0.85, 7, pointID);
            activateIoffSampler(device, false, pbtSampler);

            if (ampereProbeta)
            {
                bool ioff = !ac;
                pushAmpereSampler(device, samplers, ipSampler, ioff, 0, 0.05, 60, 60, 8, pointID);

                if (ac)
                {
                    pushAmpereSampler(device, samplers, 8, false, 0, 0.05, 60, 60, 93, pointID);
                }
            }
        }

        /// <summary>
        /// Pushes only the off-cycle PBT voltage sampler on the given id, with no ampere probe.
        /// </summary>
        private void pushPipelinePBT(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int sampler, int? pointID)
        {
            pushVoltageSampler(device, samplers, sampler, true, -3.5, -0.85, 7, pointID);
        }

        /// <summary>
        /// With includeDc, the DC voltage sampler (unit 95) goes on the id just below the given
        /// one, for example 6 → 5 or 4 → 3, so the caller must keep that id free.
        /// </summary>
        private void pushVoltageGroundAc(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int sampler, int? pointID, bool includeDc)
        {
            if (includeDc)
            {
                int dcSampler = sampler - 1;
                pushVoltageSampler(device, samplers, dcSampler, false, 0, 48, 95, pointID);
            }
            pushVoltageSampler(device, samplers, sampler, false, 0, 48, 92, pointID);
        }

        /// <summary>
        /// Fixed ids 3, 5 and 6 with unit 72 for the voltage. The ampere probe on 5 is always
        /// off-cycle, and the AC ampere sampler on 6 appears only when ac is true.
        /// </summary>
        private void pushG2DPipelinePBT(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, bool ac, int? pointID)
        {
            pushVoltageSampler(device, samplers, 3, true, -3.5, -0.85, 72, pointID);

            if (ampereProbeta)
            {
                bool ioff = true;
                pushAmpereSampler(device, samplers, 5, ioff, 0, 0.05, 60, 60, 73, pointID);

                if (ac)
                {
                    pushAmpereSampler(device, samplers, 6, false, 0, 0.05, 60, 60, 80, pointID);
                }
            }
        }

        /// <summary>
        /// The ampere sampler on id 6 is pushed even when ampereProbeta is false; only id 5 depends
        /// on the flag.
        /// </summary>
        private void pushG4EPipelinePBT(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, int? pointID)
        {
            pushVoltageSampler(device, samplers, 3, true, -3.5, -0.85, 7, pointID);
            if (ampereProbeta)
            {
                bool ioff = true;
                pushAmpereSampler(device, samplers, 5, ioff, 0, 0.05, 60, 60, 8, pointID);
            }
            pushAmpereSampler(device, samplers, 6, false, 0, 0.05, 60, 60, 80, pointID);
        }

        /// <summary>
        /// voltageUnit comes before currentUnit. The call with (1, 2) therefore gives the voltage
        /// sampler on id 9 unit 1 and the ampere sampler on id 7 unit 2.
        /// </summary>
        private void pushG4EPower(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int voltageUnit, int currentUnit, double shuntUpper, int shuntMilliVoltage, int shuntMilliAmpere, int? pointID)
        {
            pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, currentUnit, pointID);
            pushVoltageSampler(device, samplers, 9, false, 0, 48, voltageUnit, pointID);
        }

        /// <summary>
        /// includeDc adds the DC ampere sampler on 7 and the DC voltage sampler on 9 around the
        /// always-present samplers on 8 (unit 22) and 10 (unit 92).
        /// </summary>
        private void pushG4EPcr(DeviceItem device, IDictionary<int?, SamplerItem> samplers, double shuntUpper, int shuntMilliVoltage, int shuntMilliAmpere, int? pointID, bool includeDc)
        {
            if (includeDc)
            {
                pushAmpereSampler(device, samplers, 7, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 4, pointID);
            }
            pushAmpereSampler(device, samplers, 8, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 22, pointID);

            if (includeDc)
            {
                pushVoltageSampler(device, samplers, 9, false, 0, 48, 95, pointID);
            }
            pushVoltageSampler(device, samplers, 10, false, 0, 48, 92, pointID);
        }

        /// <summary>
        /// Fixed ids: the DC sampler on 1 with unit 12 bounded -3.5..-0.85, and the AC sampler on 2
        /// with unit 13 bounded 0..1.5.
        /// </summary>
        private void pushPipelineEnterDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int? pointID)
        {
            pushVoltageSampler(device, samplers, 1, false, -3.5, -0.85, 12, pointID);
            pushVoltageSampler(device, samplers, 2, false, 0, 1.5, 13, pointID);
        }

        /// <summary>
        /// Same as pushPipelineEnterDDP, except that the AC sampler on id 2 is pushed only when ac
        /// is true.
        /// </summary>
        private void pushG2OPipelineEnterDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int? pointID, bool ac)
        {
            pushVoltageSampler(device, samplers, 1, false, -3.5, -0.85, 12, pointID);
            if (ac)
            {
                pushVoltageSampler(device, samplers, 2, false, 0, 1.5, 13, pointID);
            }
        }

        /// <summary>
        /// With ampereProbeta true the pair sits on ids 3 and 4, leaving 7 for a PBT ampere
        /// sampler; false moves it to 7 and 8.
        /// </summary>
        private void pushPipelineExitDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, int? pointID)
        {
            int? samplerDC = 3;
            int? samplerAC = 4;
            if (!ampereProbeta)
            {
                samplerDC = 7;
                samplerAC = 8;
            }
            pushVoltageSampler(device, samplers, samplerDC, false, -3.5, -0.85, 14, pointID);
            pushVoltageSampler(device, samplers, samplerAC, false, 0, 1.5, 15, pointID);
        }

        /// <summary>
        /// Same id choice as pushPipelineExitDDP; only the units differ, 88 and 89.
        /// </summary>
        private void pushPipelineExternDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, int? pointID)
        {
            int? samplerDC = 3;
            int? samplerAC = 4;
            if (!ampereProbeta)
            {
                samplerDC = 7;
                samplerAC = 8;
            }
            pushVoltageSampler(device, samplers, samplerDC, false, -3.5, -0.85, 88, pointID);
            pushVoltageSampler(device, samplers, samplerAC, false, 0, 1.5, 89, pointID);
        }

        /// <summary>
        /// Exit pair with the usual id choice; the AC sampler is added only when ac is true.
        /// </summary>
        private void pushG2OPipelineExitDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool ampereProbeta, int? pointID, bool ac)
        {
            int? samplerDC = 3;
            int? samplerAC = 4;
            if (!ampereProbeta)
            {
                samplerDC = 7;
                samplerAC = 8;
            }
            pushVoltageSampler(device, samplers, samplerDC, false, -3.5, -0.85, 14, pointID);
            if (ac)
            {
                pushVoltageSampler(device, samplers, samplerAC, false, 0, 1.5, 15, pointID);
            }
        }

        /// <summary>
        /// The AC channel is always the DC id plus one, so callers must leave that id free. With
        /// Garritix the AC upper bound is 25.0 instead of 1.5.
        /// </summary>
        private void pushPipelineDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int samplerDC, bool ioff, int? pointID)
        {
            pushVoltageSampler(device, samplers, samplerDC, ioff, -3.5, -0.85, 6, pointID);

            double measureGui = (optionMask.isAlmostOneBitSet(OPTION_GARRITIX) ? 25.0 : 1.5);
            int acSampler = samplerDC + 1;
            pushVoltageSampler(device, samplers, acSampler, false, 0, measureGui, 9, pointID);
        }

        /// <summary>
        /// An acUnit of 0 or less pushes only the DC sampler. Otherwise the AC sampler goes on
        /// samplerDC + 1 with the Garritix-dependent upper bound.
        /// </summary>
        private void pushPipelineDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int samplerDC, bool ioff, int? pointID, int dcUnit, int acUnit)
        {
            pushVoltageSampler(device, samplers, samplerDC, ioff, -3.5, -0.85, dcUnit, pointID);

            if (acUnit > 0)
            {
                double measureGui = (optionMask.isAlmostOneBitSet(OPTION_GARRITIX) ? 25.0 : 1.5);
                int acSampler = samplerDC + 1;
                pushVoltageSampler(device, samplers, acSampler, false, 0, measureGui, acUnit, pointID);
            }
        }

        /// <summary>
        /// Uses a different upper bound, -0.95, than the plain DDP helpers, and the AC upper bound
        /// stays 4.0 regardless of Garritix.
        /// </summary>
        private void pushPipelineDDPFlux(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int samplerDC, bool ioff, int? pointID, int dcUnit, int acUnit)
        {
            pushVoltageSampler(device, samplers, samplerDC, ioff, -3.5, -0.95, dcUnit, pointID);

            if (acUnit > 0)
            {
                int acSampler = samplerDC + 1;
                pushVoltageSampler(device, samplers, acSampler, false, 0, 4.0, acUnit, pointID);
            }
        }

        /// <summary>
        /// The AC upper bound is fixed at 1.5 here, not chosen by Garritix; pushSampler still
        /// zeroes it when Garritix is set. The AC sampler is pushed only when ac is true.
        /// </summary>
        private void pushG2OPipelineDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int samplerDC, bool ioff, int? pointID, bool ac)
        {
            pushVoltageSampler(device, samplers, samplerDC, ioff, -3.5, -0.85, 6, pointID);

            if (ac)
            {
                int acSampler = samplerDC + 1;
                pushVoltageSampler(device, samplers, acSampler, false, 0, 1.5, 9, pointID);
            }
        }

        /// <summary>
        /// Same shape as pushG2OPipelineDDP with units 50/51, the units pushFreeDDP uses for its
        /// first pair.
        /// </summary>
        private void pushG2OPipelineDDP1(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int samplerDC, bool ioff, int? pointID, bool ac)
        {
            pushVoltageSampler(device, samplers, samplerDC, ioff, -3.5, -0.85, 50, pointID);

            if (ac)
            {
                int acSampler = samplerDC + 1;
                pushVoltageSampler(device, samplers, acSampler, false, 0, 1.5, 51, pointID);
            }
        }

        /// <summary>
        /// Same shape with units 56/57, the units pushFreeDDP uses for its fourth pair.
        /// </summary>
        private void pushG2OPipelineDDP4(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int samplerDC, bool ioff, int? pointID, bool ac)
        {
            pushVoltageSampler(device, samplers, samplerDC, ioff, -3.5, -0.85, 56, pointID);

            if (ac)
            {
                int acSampler = samplerDC + 1;
                pushVoltageSampler(device, samplers, acSampler, false, 0, 1.5, 57, pointID);
            }
        }

        /// <summary>
        /// Always returns four slots. Up to four inputs are copied, and every null slot is filled
        /// with the first non-null input. Example: {null, 7, null} becomes {7, 7, 7, 7}, and {3,
        /// null, 5, null, 9} becomes {3, 3, 5, 3}. Null or empty input gives four nulls.
        /// </summary>
        private int?[] adjustPoints(int?[] points)
        {
            int? commonPoint = null;

            int?[] pointsAdjusted = new int?[4];
            if ((points != null) && (points.Length > 0))
            {
                for (int i = 0; (i < points.Length) && (i < 4); i++)
                {
                    pointsAdjusted[i] = points[i];
                    if ((commonPoint == null) && (points[i] != null))
                    {
                        commonPoint = points[i];
                    }
                }

                for (int i = 0; (i < pointsAdjusted.Length); i++)
                {
                    if (pointsAdjusted[i] == null)
                    {
                        pointsAdjusted[i] = commonPoint;
                    }
                }
            }

            points = pointsAdjusted;
            return points;
        }

        /// <summary>
        /// Each DDP pair takes one point from the adjusted array: ids 1–2 use points[0], 3–4 use
        /// points[1], 5–6 use points[2] and 7–8 use points[3]. DC units run 50, 52, 54, 56 and AC
        /// units 51, 53, 55, 57.
        /// </summary>
        private void pushFreeDDP(DeviceItem device, IDictionary<int?, SamplerItem> samplers, bool onlyTwoSamplers, int?[] points)
        {
            points = adjustPoints(points);

            double measureGui = (optionMask.isAlmostOneBitSet(OPTION_GARRITIX) ? 25.0 : 1.5);
            pushVoltageSampler(device, samplers, 1, false, -3.5, -0.85, 50, points[0]);
            pushVoltageSampler(device, samplers, 2, false, 0, measureGui, 51, points[0]);

            pushVoltageSampler(device, samplers, 3, false, -3.5, -0.85, 52, points[1]);
            pushVoltageSampler(device, samplers, 4, false, 0, measureGui, 53, points[1]);

            if (!onlyTwoSamplers)
            {
                pushVoltageSampler(device, samplers, 5, false, -3.5, -0.85, 54, points[2]);
                pushVoltageSampler(device, samplers, 6, false, 0, measureGui, 55, points[2]);

                pushVoltageSampler(device, samplers, 7, false, -3.5, -0.85, 56, points[3]);
                pushVoltageSampler(device, samplers, 8, false, 0, measureGui, 57, points[3]);
            }
        }

        /// <summary>
        /// With includeDc, the DC ampere sampler (unit 94) goes on id 1. The AC ampere sampler
        /// (unit 91) always goes on id 2.
        /// </summary>
        private void pushAmperePCR(DeviceItem device, IDictionary<int?, SamplerItem> samplers, double shuntUpper, int shuntMilliVoltage, int shuntMilliAmpere, int? pointID, bool includeDc)
        {
            if (includeDc)
            {
                pushAmpereSampler(device, samplers, 1, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 94, pointID);
            }
            pushAmpereSampler(device, samplers, 2, false, 0, shuntUpper, shuntMilliVoltage, shuntMilliAmpere, 91, pointID);
        }

        /// <summary>
        /// Ampere samplers read input 0, so updateSampler starts from the device partition scale
        /// and replaces it with the shunt rating for bronze-shunt units.
        /// </summary>
        private void pushAmpereSampler(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int? samplerID, bool ioff, double lower, double upper, int shuntMilliVoltage, int shuntMilliAmpere, int unit, int? pointID)
        {
            pushSampler(device, ioff, samplers, samplerID, 0, shuntMilliVoltage, shuntMilliAmpere, lower, upper, unit, pointID);
        }

        /// <summary>
        /// Differs from pushAmpereSampler only in using input 1, which gives updateSampler a
        /// starting full scale of 20.
        /// </summary>
        private void pushMarvicAmpereSampler(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int? samplerID, bool ioff, double lower, double upper, int shuntMilliVoltage, int shuntMilliAmpere, int unit, int? pointID)
        {
            pushSampler(device, ioff, samplers, samplerID, 1, shuntMilliVoltage, shuntMilliAmpere, lower, upper, unit, pointID);
        }

        /// <summary>
        /// Returns false and pushes nothing for an AC id when OPTION_EXCLUDE_DDP_AC is set. No
        /// caller checks the result, so a later activateIoffSampler on that id finds nothing. Shunt
        /// ratings are passed as 0.
        /// </summary>
        private bool pushVoltageSampler(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int? samplerID, bool ioff, double lower, double upper, int unit, int? pointID)
        {
            if ((optionMask.isAlmostOneBitSet(OPTION_EXCLUDE_DDP_AC)) && (GalviNia.message.id.ISamplerID.isAC(samplerID)))
            {
                return false;
            }

            // Input 1 (full scale 20) is the default; the units listed below switch to input 3
            // (full scale 100).
            int inputmode = 1;

            switch (unit)
            {
                case 1:
                case 5:
                case 16:
                case 17:
                case 78:
                case 92:
                case 95:
                    inputmode = 3;
                    break;
            }

            // This reads device.Cable.Value, so getDevice must assign Cable before pushing any
            // sampler. The Garritix option forces input 3 except on accuracy cables.
            if ((!GalviNia.message.id.ICable.isAccuracy(device.Cable.Value)) && (optionMask.isAlmostOneBitSet(OPTION_GARRITIX)))
            {
                inputmode = 3;
            }

            return pushSampler(device, ioff, samplers, samplerID, inputmode, 0, 0, lower, upper, unit, pointID);
        }

        /// <summary>
        /// Fills six point slots the same way adjustPoints fills four: nulls take the first
        /// non-null value. Ids 1 to 5 and 7 each get a point, with id 4 taking points[3] and id 7
        /// taking points[5]. Ids 6 and 8 are pushed off-cycle with unit 0 and no point.
        /// </summary>
        private void pushTeaPressure(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int?[] points)
        {
            int? commonPoint = null;

            int?[] pointsAdjusted = new int?[6];
            if ((points != null) && (points.Length > 0))
            {
                for (int i = 0; (i < points.Length) && (i < 6); i++)
                {
                    pointsAdjusted[i] = points[i];
                    if ((commonPoint == null) && (points[i] != null))
                    {
                        commonPoint = points[i];
                    }
                }

                for (int i = 0; (i < pointsAdjusted.Length); i++)
                {
                    if (pointsAdjusted[i] == null)
                    {
                        pointsAdjusted[i] = commonPoint;
                    }
                }
            }

            points = pointsAdjusted;

            pushTeaPressureSampler(device, samplers, 1, false, 0, 0, 111, points[0]);
            pushTeaPressureSampler(device, samplers, 2, false, 0, 0, 112, points[1]);
            pushTeaPressureSampler(device, samplers, 3, false, 0, 0, 113, points[2]);
            pushTeaPressureSampler(device, samplers, 4, false, 0, 0, 115, points[3]);
            pushTeaPressureSampler(device, samplers, 5, false, 0, 0, 116, points[4]);
            pushTeaPressureSampler(device, samplers, 6, true, 0, 0, 0, null);
            pushTeaPressureSampler(device, samplers, 7, false, 0, 0, 114, points[5]);
            pushTeaPressureSampler(device, samplers, 8, true, 0, 0, 0, null);
        }

        /// <summary>
        /// Input 254 makes updateSampler use a real full scale of 1 and a limit of 1000 instead of
        /// SamplerUtility.MAX_LIMIT.
        /// </summary>
        private bool pushTeaPressureSampler(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int? samplerID, bool ioff, double lower, double upper, int unit, int? pointID)
        {
            return pushSampler(device, ioff, samplers, samplerID, 254, 0, 0, lower, upper, unit, pointID);
        }

        /// <summary>
        /// Shared end point of the push helpers. It applies the Garritix bounds rule and the
        /// high-precision override, then reuses or creates the sampler and resets fixed
        /// configuration fields. Next it lets updateSampler derive scale, flags and ranges, and
        /// finally sets the intensive fields and point before adding the sampler to the device.
        /// </summary>
        private bool pushSampler(DeviceItem device, bool ioff, IDictionary<int?, SamplerItem> samplers, int? samplerID, int input, int shuntMilliVoltage, int shuntMilliAmpere, double lower, double upper, int unit, int? pointID)
        {
            // Garritix zeroes the alarm bounds for every sampler pushed through here, including the
            // 25.0 AC upper bound chosen in the DDP helpers. pushSamplerIN does not pass through
            // here and keeps its bounds.
            if (optionMask.isAlmostOneBitSet(OPTION_GARRITIX))
            {
                lower = 0;
                upper = 0;
            }

            // For high-precision units the shunt is forced to 60 mV / 60 mA, and magnify makes
            // updateSampler multiply the full scale and bounds by 1000, so an upper bound of 0.05
            // becomes 50.
            bool magnify = false;
            if (GalviNia.message.id.IMeasureUnit.isHighPrecision(unit))
            {
                shuntMilliAmpere = 60;
                shuntMilliVoltage = 60;
                magnify = true;
            }

            // Reuses the old sampler with this id from the map built in getDevice; a new
            // SamplerItem is created only when none exists.
            SamplerItem sampler = null;
            if (samplers.ContainsKey(samplerID))
            {
                sampler = samplers[samplerID];
            }

            if (sampler == null)
            {
                sampler = new SamplerItem();
            }

            sampler.SamplerID = samplerID;
            sampler.MilliMagnifier = magnify;

            SamplerConfiguration configuration = sampler.Configuration;
            if (configuration == null)
            {
                configuration = new SamplerConfiguration();
                sampler.Configuration = configuration;
            }

            configuration.MeasureUnit = unit;
            configuration.ReportMask = -1;
            configuration.ResampleFlags = 0;
            configuration.ResampleLength = 0;
            configuration.ResampleMask = 0;
            configuration.ResampleRecLength = 0;
            configuration.DownRangeLength = 1;
            configuration.UpRangeLength = 1;

            // updateSampler gets active = !ioff. Its own parameter named ioff receives
            // IMeasureUnit.isCouponUnit(unit), not this method's ioff.
            updateSampler(device, !ioff, samplerID, configuration, input, shuntMilliVoltage, shuntMilliAmpere, lower, upper, IMeasureUnit.isCouponUnit(unit), magnify);

            // IntensiveFlags 3 marks an off-cycle sampler and 0 any other. A fresh RecurrentDate
            // replaces any repeat left on a reused configuration.
            configuration.IntensiveFlags = (ioff ? 3 : 0);
            configuration.IntensiveLength = 0;
            configuration.IntensiveRepeat = new RecurrentDate();
            configuration.PointID = pointID;

            device.pushSampler(sampler);
            return true;
        }

        /// <summary>
        /// Derives full scale, limit, Flags and the ADC alarm ranges for one configuration from the
        /// input, the shunt rating, the measure unit and the options. It writes the same ranges to
        /// both the device and authority fields.
        /// </summary>
        private void updateSampler(DeviceItem device, bool active, int? samplerID, SamplerConfiguration sampler, int input, int shuntMilliVoltage, int shuntMilliAmpere, double lower, double upper, bool ioff, bool magnify)
        {
            double fullScaleReal = 0;
            int limit = SamplerUtility.MAX_LIMIT;

            // Each input has its own real full scale. Any input not listed leaves a full scale of
            // 0 with the limit at SamplerUtility.MAX_LIMIT.
            switch (input)
            {
                case 1:
                    fullScaleReal = 20;
                    break;
                case 2:
                    fullScaleReal = 50;
                    break;
                case 3:
                    fullScaleReal = 100;
                    break;
                case 0:
                    fullScaleReal = GalviNia.message.id.IDeviceVersion.getDevicePartitionScale0(device);
                    break;
                case 254:
                    fullScaleReal = 1;
                    limit = 1000;
                    break;
            }

            // This first full scale, taken from the input, is the one getShuntLimit receives for
            // bronze-shunt units. The value is recomputed at the end from the possibly replaced
            // real scale.
            int fullScale = SamplerUtility.getFullScale(fullScaleReal);

            int measureUnit = (!sampler.MeasureUnit.HasValue ? -1 : sampler.MeasureUnit.Value);
            // For bronze-shunt units the real full scale comes from the shunt current, for example
            // 15000 mA → 15.0. A negative current becomes 20 and a negative voltage becomes 60;
            // zero is kept as it is.
            if (GalviNia.message.id.IMeasureUnit.isBronzeShuntUnit(measureUnit))
            {
                double fullScaleCalcReal = shuntMilliAmpere / 1000.0;
                if (fullScaleCalcReal < 0)
                {
                    fullScaleCalcReal = 20;
                }

                int shuntCalcMilliVoltage = shuntMilliVoltage;
                if (shuntCalcMilliVoltage < 0)
                {
                    shuntCalcMilliVoltage = 60;
                }

                fullScaleReal = fullScaleCalcReal;
                limit = SamplerUtility.getShuntLimit(shuntCalcMilliVoltage, fullScale);
            }

            fullScale = SamplerUtility.getFullScale(fullScaleReal);

            // Magnifying happens after the full scale is final, so full scale and bounds are
            // scaled by the same factor of 1000.
            if (magnify)
            {
                fullScale *= 1000;

                lower *= 1000;
                upper *= 1000;
            }

            // Flags is 1 for an active sampler and 0 for one pushed off-cycle.
            sampler.Flags = (active ? 1 : 0);

            sampler.Offset = 0;
            sampler.SamplerInputID = input;
            sampler.FullScale = fullScale;
            sampler.Limit = limit;
            sampler.ReportMask = -1;

            // When OPTION_ACTIVATE_IOFF_24H is set and the unit is a coupon unit, Flags restarts
            // at 1 even for off-cycle samplers and then gains bits. CONTINUOUS_IOFF is added for
            // coupon-off units. With OPTION_ACTIVATE_OFF_SAMPLER, EXCLUDE_ON_TIME is added for
            // coupon-off units or EXCLUDE_OFF_TIME for coupon-on units. Coupon-on DC samplers also
            // get INVERT_SIGN when the cable supports inverted coupon current and
            // OPTION_INVERTED_COUPON_ON_CURRENT is set.
            if ((optionMask.isAlmostOneBitSet(OPTION_ACTIVATE_IOFF_24H)) & (ioff))
            {
                int flags = 1;
                bool couponOff = IMeasureUnit.isCouponOffUnit(measureUnit);
                bool couponOn = IMeasureUnit.isCouponOnUnit(measureUnit);

                if (couponOff)
                {
                    flags = BitMaskUtility.setBitSet(ISamplerFlagMask.CONTINUOUS_IOFF, flags, true);
                }

                if (optionMask.isAlmostOneBitSet(OPTION_ACTIVATE_OFF_SAMPLER))
                {
                    if (couponOff)
                    {
                        flags = BitMaskUtility.setBitSet(ISamplerFlagMask.EXCLUDE_ON_TIME, flags, true);
                    }
                    else if (couponOn)
                    {
                        flags = BitMaskUtility.setBitSet(ISamplerFlagMask.EXCLUDE_OFF_TIME, flags, true);

                        if ((ICable.isInvertedCouponOnCurrent(device.Cable)) && (ISamplerID.isDC(samplerID)) && (optionMask.isAlmostOneBitSet(OPTION_INVERTED_COUPON_ON_CURRENT)))
                        {
                            flags = BitMaskUtility.setBitSet(ISamplerFlagMask.INVERT_SIGN, flags, true);
                        }
                    }
                }

                sampler.Flags = flags;
            }

            // Swapping keeps the down range at or below the up range; bounds of -0.85..-3.5 would
            // become -3.5..-0.85.
            if (lower > upper)
            {
                double tmp = lower;
                lower = upper;
                upper = tmp;
            }

            int? down = 0;

            // Both bounds go through getAdcValue with the limit and full scale chosen above, so
            // changing either one changes the stored ranges.
            down = SamplerUtility.getAdcValue(limit, 0, fullScale, lower);
            sampler.DeviceDownRange = down;
            sampler.AuthorityDownRange = down;

            int? up = SamplerUtility.getAdcValue(limit, 0, fullScale, upper);
            sampler.DeviceUpRange = up;
            sampler.AuthorityUpRange = up;
        }

        /// <summary>
        /// Writes a fixed full scale and limit directly, bypassing updateSampler. Because of that,
        /// the Garritix zeroing, the exclude-AC check and the high-precision handling do not apply.
        /// The sampler is always active and never off-cycle.
        /// </summary>
        private bool pushSamplerIN(DeviceItem device, IDictionary<int?, SamplerItem> samplers, int? samplerID, int input, int fullscale, int limit, double lower, double upper, int unit, int? pointID)
        {
            SamplerItem info = null;
            if (samplers.ContainsKey(samplerID))
            {
                info = samplers[samplerID];
            }

            if (info == null)
            {
                info = new SamplerItem();
            }

            info.SamplerID = samplerID;
            info.MilliMagnifier = false;

            SamplerConfiguration configuration = info.Configuration;
            if (configuration == null)
            {
                configuration = new SamplerConfiguration();
                info.Configuration = configuration;
            }

            configuration.MeasureUnit = unit;
            configuration.ReportMask = -1;
            configuration.ResampleFlags = 0;
            configuration.ResampleLength = 0;
            configuration.ResampleMask = 0;
            configuration.ResampleRecLength = 0;
            configuration.DownRangeLength = 1;
            configuration.UpRangeLength = 1;
            configuration.Flags = 1;
            configuration.Offset = 0;
            configuration.SamplerInputID = input;

            // fullscale and limit are stored exactly as given and fed straight into getAdcValue,
            // with no SamplerUtility.getFullScale conversion as in updateSampler.
            configuration.FullScale = fullscale;
            configuration.Limit = limit;


            if (lower > upper)
            {
                double tmp = lower;
                lower = upper;
                upper = tmp;
            }

            int? down = 0;

            down = SamplerUtility.getAdcValue(limit, 0, fullscale, lower);
            configuration.DeviceDownRange = down;
            configuration.AuthorityDownRange = down;

            int? up = SamplerUtility.getAdcValue(limit, 0, fullscale, upper);
            configuration.DeviceUpRange = up;
            configuration.AuthorityUpRange = up;

            configuration.IntensiveFlags = 0;
            configuration.IntensiveLength = 0;
            configuration.IntensiveRepeat = new RecurrentDate();
            configuration.PointID = pointID;

            device.pushSampler(info);
            return true;
        }

        /// <summary>
        /// Looks the sampler up on the device, not in the map, so it only has an effect after the
        /// sampler has been pushed. It changes IntensiveFlags only, and does nothing when the
        /// sampler or its configuration is missing.
        /// </summary>
        private void activateIoffSampler(DeviceItem device, bool ioff, int? samplerID)
        {
            SamplerItem sampler = device.getSampler(samplerID);
            if (sampler == null)
            {
                return;
            }

            SamplerConfiguration configuration = sampler.Configuration;
            if (configuration == null)
            {
                return;
            }

            configuration.IntensiveFlags = (ioff ? 3 : 0);
        }

        /// <summary>
        /// Replaces the configuration's Flags, not IntensiveFlags. 0 is the value updateSampler
        /// writes for an inactive sampler. Does nothing when the sampler or its configuration is
        /// missing.
        /// </summary>
        private void overrideSamplerFlags(DeviceItem device, int flags, int? samplerID)
        {
            SamplerItem sampler = device.getSampler(samplerID);
            if (sampler == null)
            {
                return;
            }

            SamplerConfiguration configuration = sampler.Configuration;
            if (configuration == null)
            {
                return;
            }

            configuration.Flags = flags;
        }

        /// <summary>
        /// On the cable-150 layout this makes the DDP DC sampler on id 1 off-cycle. It also sets
        /// Flags to 0 on the PBT voltage sampler (id 3) and on the ampere samplers on ids 5 and 6.
        /// </summary>
        private void ensureG4CIbkConfiguration(DeviceItem device, int cable)
        {
            activateIoffSampler(device, true, 1);
            overrideSamplerFlags(device, 0, 3);
            overrideSamplerFlags(device, 0, 5);
            overrideSamplerFlags(device, 0, 6);
        }
    }
}
