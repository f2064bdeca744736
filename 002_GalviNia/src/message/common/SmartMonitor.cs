/*
 * Holds a monitor's readings: battery and several byte-sized values, a per-sampler map of measure
 * values, a restart counter and two bit masks, each field tagged with an IEncoder Order from 1 to
 * 10. Most members are plain accessors, and the logic lies in reading and changing the masks. The
 * bootstrap checks copy bootstrapMask into a BitMask and test groups of IBootstrapMask bits,
 * treating a null mask as a failure. The monitor status checks treat a null mask as zero or as
 * false. Status bits change only through setMonitorStatusMaskBit, which MultimeterModeReading also
 * uses.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;
using BitMask = GalviNia.message.mask.BitMask;

namespace GalviNia.message.common{
	
	public class SmartMonitor{
		
		/// <summary>
		/// Fields are declared in a different sequence from their Order values: battery 1, rs 2,
		/// dbm 3, gprsSQ 4, gsmSQ 5, samplerMask 6, listMeasureValues 7, systemRestartCounter 8,
		/// monitorStatusMask 9, bootstrapMask 10. Read the attributes, not the layout, for that
		/// sequence.
		/// </summary>
		[IEncoder(Order=1, DeviceType=IDeviceType.INT_TYPE)] private int? battery;
		
		[IEncoder(Order=10, Reference=typeof(IBootstrapMask), DeviceType=IDeviceType.ULONG_TYPE)] private int? bootstrapMask;
		
		[IEncoder(Order=3, DeviceType=IDeviceType.BYTE_TYPE)] private int? dbm;
		
		[IEncoder(Order=4, DeviceType=IDeviceType.BYTE_TYPE)] private int? gprsSQ;
		
		[IEncoder(Order=5, DeviceType=IDeviceType.BYTE_TYPE)] private int? gsmSQ;
		
		/// <summary>
		/// The Mask value here and samplerMask's MaskOf value are field names written as strings.
		/// Renaming either field without updating these strings breaks the link between them.
		/// </summary>
		[IMapEncoder(Mask="samplerMask", Value=typeof(SamplerMeasureValue))][IEncoder(Order=7)] private SortedMap<int?, SamplerMeasureValue> listMeasureValues;
		
		[IEncoder(Order=9, Reference=typeof(IMonitorStatusMask), DeviceType=IDeviceType.LONG_TYPE)] private int? monitorStatusMask;
		
		[IEncoder(Order=2, DeviceType=IDeviceType.BYTE_TYPE)] private int? rs;
		
		/// <summary>
		/// samplerMask carries two attributes with the same Order 6 and 16 bits: an IEncoder16
		/// variant as UINT_TYPE and an IEncoder variant as INT8_TYPE.
		/// </summary>
		[IEncoder16(Order=6, MaskOf="listMeasureValues", Bits=16, JniDependentBits=true, DeviceType=IDeviceType.UINT_TYPE)][IEncoder(Order=6, MaskOf="listMeasureValues", Bits=16, JniDependentBits=true, DeviceType=IDeviceType.INT8_TYPE)] private int? samplerMask;
		
		[IEncoder(Order=8, DeviceType=IDeviceType.ULONG_TYPE)] private int? systemRestartCounter;

		/// <summary>
		/// Gets the Battery property.
		/// </summary>
		public virtual int? Battery {
			get {
				return battery;
			} set {
				battery = value;
			}
		}

		/// <summary>
		/// Sets the MultimeterModeReading property.
		/// </summary>
		public virtual bool MultimeterModeReading {
			// The property is write-only, so read the bit back with isMonitorStatusMaskBitSet and
			// MONITOR_STATUS_MULTIMETER_MODE_READING.
			set {
				setMonitorStatusMaskBit(IMonitorStatusMask.MONITOR_STATUS_MULTIMETER_MODE_READING, value);
			}
		}

		/// <summary>
		/// Gets the Rs property.
		/// </summary>
		public virtual int? Rs {
			get {
				return rs;
			} set {
				rs = value;
			}
		}

		/// <summary>
		/// Gets the Dbm property.
		/// </summary>
		public virtual int? Dbm {
			get {
				return dbm;
			} set {
				dbm = value;
			}
		}

		/// <summary>
		/// Gets the GprsSQ property.
		/// </summary>
		public virtual int? GprsSQ {
			get {
				return gprsSQ;
			} set {
				gprsSQ = value;
			}
		}

		/// <summary>
		/// Gets the GsmSQ property.
		/// </summary>
		public virtual int? GsmSQ {
			get {
				return gsmSQ;
			} set {
				gsmSQ = value;
			}
		}

		/// <summary>
		/// Gets the SamplerMask property.
		/// </summary>
		public virtual int? SamplerMask {
			get {
				return samplerMask;
			} set {
				samplerMask = value;
			}
		}

		/// <summary>
		/// Gets the ListMeasureValues property.
		/// </summary>
		public virtual SortedMap<int?, SamplerMeasureValue> ListMeasureValues {
			get {
				return listMeasureValues;
			} set {
				listMeasureValues = value;
			}
		}
		
		public virtual int? SystemRestartCounter {
			get {
				return systemRestartCounter;
			}
			set {
				systemRestartCounter = value;
			}
		}
		
		public virtual int? BootstrapMask {
			get {
				return bootstrapMask;
			}
			set {
				bootstrapMask = value;
			}
		}
		
		public virtual int? MonitorStatusMask {
			get {
				return monitorStatusMask;
			}
			set {
				monitorStatusMask = value;
			}
		}


		/// <summary>
		/// Used to modify status bits.
		/// 			</summary>
		/// <param name="bitmask"> </param>
		/// <param name="set"> </param>
		public virtual void  setMonitorStatusMaskBit(int bitmask, bool @set) {
			// A null mask starts from 0, so the first call turns monitorStatusMask from null into
			// a number. After that, hasPowerManifest and hasBatteryPin test real bits instead of
			// returning false for null.
			int mask = (!monitorStatusMask.HasValue ? 0 : monitorStatusMask.Value);
			// BitMaskUtility.setBitSet receives the bit, the current mask and the flag, and its
			// result replaces the field.
			mask = BitMaskUtility.setBitSet(bitmask, mask, @set);
			monitorStatusMask = mask;
		}
		
		public virtual bool isMonitorStatusMaskBitSet(int bitmask) {
			// As in the setter, a null mask counts as 0 here.
			int mask = (!monitorStatusMask.HasValue ? 0 : monitorStatusMask.Value);
			return BitMaskUtility.isAlmostOneBitSet(bitmask, mask);
		}
		
		/// <summary>
		/// Gets sampler by  index
		/// 			</summary>
		/// <param name="sampler">
		/// @return </param>
		public virtual SamplerMeasureValue getSampler(int? sampler) {
			SamplerMeasureValue smv = null;
			// With no map the result is null. With a map, the result is whatever the SortedMap
			// indexer returns for the key.
			if (listMeasureValues != null) {
				smv = listMeasureValues[sampler];
			}
			return smv;
		}

		

		/// <summary>
		/// result from bootstrap check
		/// 			</summary>
		/// <param name="excludeGain">
		///  </param>
		/// <returns> True indicate adc failure
		///  </returns>
		public virtual bool hasBootstrapFailureADC(bool complete, bool excludeGain) {
			// A missing bootstrap mask counts as a failure, as it does in every
			// hasBootstrapFailure method.
			if (bootstrapMask == null)
			{
				return true;
			} 

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
			bool hasADCFailure = false;
			// complete adds the two default gain and offset bits, excludeGain drops the set-gain
			// bit, and the set-offset bit is always checked. For example, a mask with only
			// BOOTSTRAP_ADC_SET_GAIN_FAILURE set gives true when excludeGain is false and false
			// when excludeGain is true.
			if (complete)
			{
				hasADCFailure = hasADCFailure || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_ADC_INVALID_DEFAULT_GAIN);
				hasADCFailure = hasADCFailure || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_ADC_INVALID_DEFAULT_OFFSET);
			}
			if (!excludeGain)
			{
				hasADCFailure = hasADCFailure || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_ADC_SET_GAIN_FAILURE);
			}
			hasADCFailure = hasADCFailure || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_ADC_SET_OFFSET_FAILURE);

			return hasADCFailure;
		}

		/// <summary>
		/// result from bootstrap check
		/// 			</summary>
		/// <returns> True indicate quartz failure
		///  </returns>
		public virtual bool hasBootstrapFailureQuartz() {
			if (bootstrapMask == null)
			{
				return true;
			}

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
			return mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_RTCC_CLOCK_FAILURE);
		}

		/// <summary>
		/// result from bootstrap test
		/// 			</summary>
		/// <returns> True indicate flash failure
		///  </returns>
		public virtual bool hasBootstrapFailureFlash() {
			if (bootstrapMask == null)
			{
				return true;
			}
			// The first bank that reports a failure short-circuits the rest. Each bank helper
			// repeats the null check, but after the check above it always sees a non-null mask.
			return false || hasBootstrapFailureFlash1() || hasBootstrapFailureFlash2() || hasBootstrapFailureFlash3() || hasBootstrapFailureFlash4();
		}

		public virtual bool hasBootstrapFailureFlash1() {
			if (bootstrapMask == null)
			{
				return true;
			}

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
			// Any one of the four bank-1 failure bits is enough for true. Banks 2 to 4 follow the
			// same pattern with their own constants.
			return false || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_1_COMPARE_FAILURE)
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_1_READ_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_1_RESTORE_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_1_STORE_FAILURE);
		}

		public virtual bool hasBootstrapFailureFlash2() {
			if (bootstrapMask == null)
			{
				return true;
			}

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
			return false || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_2_COMPARE_FAILURE)
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_2_READ_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_2_RESTORE_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_2_STORE_FAILURE);
		}

		public virtual bool hasBootstrapFailureFlash3() {
			if (bootstrapMask == null)
			{
				return true;
			}

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
			return false || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_3_COMPARE_FAILURE)
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_3_READ_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_3_RESTORE_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_3_STORE_FAILURE);
		}

		public virtual bool hasBootstrapFailureFlash4() {
			if (bootstrapMask == null)
			{
				return true;
			}

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
			return false || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_4_COMPARE_FAILURE)
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_4_READ_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_4_RESTORE_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_FLASH_4_STORE_FAILURE);
		}

		public virtual bool hasBootstrapFailureMiWi() {
			if (bootstrapMask == null)
			{
				return true;
			}

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
            return mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_MIWI_INIT_FAILURE);
		}

		public virtual bool hasBootstrapFailureManifest() {
			if (bootstrapMask == null)
			{
				return true;
			}

			BitMask mask = new BitMask();
			mask.Mask = (bootstrapMask.Value);
			// Three manifest bits are checked: hardware version property not found, load failure,
			// and power supply property not found.
			return false || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_MANIFEST_HW_VERSION_PROPERTY_NOT_FOUND)
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_MANIFEST_LOAD_FAILURE) 
                         || mask.isAlmostOneBitSet(IBootstrapMask.BOOTSTRAP_MANIFEST_POWER_SUPPLY_PROPERTY_NOT_FOUND);
		}

		public virtual bool hasPowerManifest() {
			// Unlike the bootstrap checks, a null status mask gives false here, so an unreported
			// status reads as no power manifest.
			if (monitorStatusMask == null)
			{
				return false;
			}

			BitMask mask = new BitMask();
			mask.Mask = (monitorStatusMask.Value);
			return mask.isAlmostOneBitSet(IMonitorStatusMask.MONITOR_STATUS_POWER_MANIFEST);
		}

		public virtual bool hasBatteryPin() {
			if (monitorStatusMask == null)
			{
				return false;
			}
			return BitMaskUtility.isAlmostOneBitSet(IMonitorStatusMask.MONITOR_STATUS_BATTERY_PIN, monitorStatusMask.Value);
		}

		public virtual bool hasMeasureValues() {
			// A null map and an empty map both give false.
			return listMeasureValues != null && listMeasureValues.Count > 0;
		}
		
	}

}
