/*
 * Holds the settings and readings of an analog pressure sampler on top of the shared
 * PressureSampler fields. It also converts between a configured range and ADC offset, limit and
 * full-scale values. The static helpers rest on getSamplerMax and getSamplerMin, whose bounds
 * depend on a scale code. getAdcOffsetFromRange and getRangeMinFromAdc work the lower end in
 * opposite directions. cloneSampler copies the fields into a new instance, and toExportLines
 * prints them as name=value text.
 */
using System.Collections.Generic;
using System.Text;

using GalviNia.domain;
using GalviNia.message.common;
using GalviNia.message.id;



using TorneLor.utility;

namespace FidoUniversal.domain.pressure
{
	
	public class AnalogPressureSampler : PressureSampler
	{
		/// <summary>
		/// stabilizationTime starts at 0, while every other nullable field of this class starts
		/// null.
		/// </summary>
		public AnalogPressureSampler()
		{
			stabilizationTime = 0;
		}

		private float? operativeUpRange;
		private float? operativeDownRange;
		private int? stabilizationTime;
		private float? highHighBand;
		private float? highLowBand;
		private float? lowHighBand;
		private float? lowLowBand;
		private float? deadBand;

		private float? currentHighThreshold;
		private float? currentLowThreshold;

		private string sensorCode;

		private int? sensorType;
		private SensorData sensorData;

		private float? correctedValue;
		private float? driverValue;

		private ICorrectionDataImplementation correction;

		private int? externalBatteryScale;
		private int? samplerInput;

		public virtual float? OperativeUpRange {
			set {
				this.operativeUpRange = value;
			}
			get {
				return operativeUpRange;
			}
		}



		public virtual float? OperativeDownRange {
			set {
				this.operativeDownRange = value;
			}
			get {
				return operativeDownRange;
			}
		}



		public virtual int? StabilizationTime {
			set {
				this.stabilizationTime = value;
			}
			get {
				return stabilizationTime;
			}
		}



		public virtual float? HighHighBand {
			set {
				this.highHighBand = value;
			}
			get {
				return highHighBand;
			}
		}



		public virtual float? HighLowBand {
			set {
				this.highLowBand = value;
			}
			get {
				return highLowBand;
			}
		}



		public virtual float? LowHighBand {
			set {
				this.lowHighBand = value;
			}
			get {
				return lowHighBand;
			}
		}



		public virtual float? LowLowBand {
			set {
				this.lowLowBand = value;
			}
			get {
				return lowLowBand;
			}
		}



		/// <summary>
		/// The clone gets the base fields, the four bands, the operative range, both thresholds,
		/// the sensor code and the external battery scale. Dead band, sensor type and data,
		/// corrected and driver values, correction and sampler input are not set and stay null in
		/// the clone.
		/// </summary>
		public override PressureSampler cloneSampler ()
		{
			PressureSampler clone = new AnalogPressureSampler () {
				Active = active,
				OperatorCode = operatorCode,

				HighHighBand = highHighBand,
				HighLowBand = highLowBand,
				LowHighBand = lowHighBand,
				LowLowBand = lowLowBand,

				OperativeDownRange = operativeDownRange,
				OperativeUpRange = operativeUpRange,
				PressureSamplerID = pressureSamplerID,
				ScadaAddress = scadaAddress,
				StabilizationTime = stabilizationTime,
				Type = type,
				UnconfirmedEventCounter = unconfirmedEventCounter,
				Unit = unit,
				SamplerValue = samplerValue,

				CurrentHighThreshold = currentHighThreshold,
				CurrentLowThreshold = currentLowThreshold,

				SensorCode = sensorCode,

				PressureSamplerReviewID = pressureSamplerReviewID,

				Denied = denied,

				ExternalBatteryScale = externalBatteryScale,

				Polarity = Polarity
			};

			return clone;
		}

		public virtual float? DeadBand {
			set {
				this.deadBand = value;
			}
			get {
				return deadBand;
			}
		}




		public virtual float? CurrentHighThreshold {
			set {
				this.currentHighThreshold = value;
			}
			get {
				return currentHighThreshold;
			}
		}



		public virtual float? CurrentLowThreshold {
			set {
				this.currentLowThreshold = value;
			}
			get {
				return currentLowThreshold;
			}
		}



		public virtual string SensorCode {
			set {
				this.sensorCode = value;
			}
			get {
				return sensorCode;
			}
		}


		public virtual SensorData SensorData {
			set {
				this.sensorData = value;
			}
			get {
				return sensorData;
			}
		}		




		public virtual int? SensorType {
			set {
				this.sensorType = value;
			}
			get {
				return sensorType;
			}
		}



		public virtual float? CorrectedValue {
			get {
				return correctedValue;
			} 

			set {
				this.correctedValue = value;
			}
		}		

			


		public virtual float? DriverValue {
			set {
				this.driverValue = value;
			}
			get {
				return driverValue;
			}
		}

		/// <summary>
		/// Scale 0 gives a fixed 2000000, scales 3, 5 and 6 give max * 1000, and any other scale
		/// gives 0.
		/// </summary>
		public static int getSamplerMax (int scale, int max)
		{
			int adcMax = 0;

			switch (scale)
			{
			case 0:
				adcMax = 2000000;
				break;
			case 3:
				adcMax = max * 1000;
				break; 
			case 5:
			case 6:
				adcMax = max * 1000;
				break;
			}
			return adcMax;
		}



		/// <summary>
		/// Only scale 0 has a non-zero floor, 400000; every other scale gives 0.
		/// </summary>
		public static int getSamplerMin (int scale)
		{
			int adcMin = 0;

			switch (scale)
			{
			case 0:
				adcMin = 400000;
				break;
			case 3:
			case 5:
			case 6:
				adcMin = 0;
				break;
			}
			return adcMin;
		}
			


		/// <summary>
		/// Subtracts from adcMin the range minimum scaled by the ADC span over the range span,
		/// using integer division. For scale 3, min -1, max 10: the ADC span is 10000, and -1 *
		/// 10000 / 11 gives -909, so the offset is 909. A zero range span leaves the offset at
		/// adcMin.
		/// </summary>
		public static int getAdcOffsetFromRange (int scale, int min, int max)
		{
			int adcMax = getSamplerMax(scale, max);
			int adcMin = getSamplerMin(scale);
			int adcDim = adcMax - adcMin;

			int rangeDim = max - min;

			int minAdcValue = 0;
			if (rangeDim != 0)
			{
				minAdcValue = min * adcDim / rangeDim;
			}

			return adcMin - minAdcValue;
		}




		/// <summary>
		/// min is not read; the limit is the sampler maximum for the scale.
		/// </summary>
		public static int getAdcLimitFromRange (int scale, int min, int max)
		{
			return getSamplerMax(scale, max);
		}




		/// <summary>
		/// Depends on max alone, whatever the scale: max 10 gives 10000.
		/// </summary>
		public static int getAdcFullscaleFromRange (int scale, int min, int max)
		{
			return max * 1000;
		}



		/// <summary>
		/// Scales adc by fullscale over the span limit - offset. The math is done in long so the
		/// product doesn't overflow before the division, and a zero span yields 0. With adc 5000,
		/// offset 909, limit 10000 and fullscale 10000, the result is 50000000 / 9091 = 5499.
		/// </summary>
		public static int getRangeValueFromAdc (int adc, int offset, int limit,
			int fullscale)
		{
			long range = adc;

			int adcSpan = limit - offset;
			if (adcSpan != 0)
			{
				range *= fullscale;
				range /= adcSpan;
			}
			else
			{
				range = 0;
			}

			return (int)range;
		}

		/// <summary>
		/// Negates the scaled distance between the offset and the sampler floor. With scale 3,
		/// offset 909, limit 10000 and fullscale 10000, this is -(909 * 10000 / 9091) = -999.
		/// </summary>
		public static int getRangeMinFromAdc (int scale, int offset, int limit, int fullscale)
		{
			return 0 - getRangeValueFromAdc(offset - getSamplerMin (scale), offset, limit, fullscale);
		}



		/// <summary>
		/// scale, offset and limit are not read; the maximum is the full scale itself.
		/// </summary>
		public static int getRangeMaxFromAdc (int scale, int offset, int limit, int fullscale)
		{
			return fullscale;
		}



		public virtual ICorrectionDataImplementation Correction {
			set {
				correction = value;
			}
			get {
				return correction;
			}	
		}



		/// <summary>
		/// Each line is field=value, with null written as an empty value. The SENSORDATA lines are
		/// added only when sensorData is set.
		/// </summary>
		public override IList<string> toExportLines ()
		{
			List<string> result = new List<string>();

			addExportLine(result, "pressureSamplerID", pressureSamplerID);
			addExportLine(result, "scadaAddress", scadaAddress);
			addExportLine(result, "operatorCode", operatorCode);
			addExportLine(result, "samplerValue", samplerValue);
			addExportLine(result, "type", type);
			addExportLine(result, "unit", unit);
			addExportLine(result, "active", active);
			addExportLine(result, "unconfirmedEventCounter", unconfirmedEventCounter);
			addExportLine(result, "operativeUpRange", operativeUpRange);
			addExportLine(result, "operativeDownRange", operativeDownRange);
			addExportLine(result, "stabilizationTime", stabilizationTime);
			addExportLine(result, "highHighBand", highHighBand);
			addExportLine(result, "highLowBand", highLowBand);
			addExportLine(result, "lowHighBand", lowHighBand);
			addExportLine(result, "lowLowBand", lowLowBand);
			addExportLine(result, "deadBand", deadBand);
			addExportLine(result, "currentHighThreshold", currentHighThreshold);
			addExportLine(result, "currentLowThreshold", currentLowThreshold);
			addExportLine(result, "correctedValue", correctedValue);
			addExportLine(result, "driverValue", driverValue);
			addExportLine(result, "externalBatteryScale", externalBatteryScale);

			addExportLine(result, "polarity", Polarity);

			if (sensorData != null) {

				addExportLine(result, "SENSORDATA-sensorMeasureUnit", 
					sensorData.SensorMeasureUnit);
				addExportLine(result, "SENSORDATA-sensorDataMask", 
					sensorData.SensorDataMask);
				addExportLine(result, "SENSORDATA-sensorType", 
					sensorData.SensorType);
				addExportLine(result, "SENSORDATA-sensorCode", 
					sensorData.SensorCode);
				addExportLine(result, "SENSORDATA-sensorUpRange", 
					sensorData.SensorUpRange);
				addExportLine(result, "SENSORDATA-sensorDownRange", 
					sensorData.SensorDownRange);


				// The sensor data implementation's own lines go after the SENSORDATA block, in the
				// order it returns them.
				ISensorDataImplementation impl 
				= sensorData.SensorDataImpl;
				if (impl != null) {
					result.AddRange(impl.toExportLines ());
				}	
			}

			return result;
		}



		private void addExportLine (IList<string> lines, string field, object value)
		{
			StringBuilder line = new StringBuilder ();
			line.Append(field).Append("=").Append(value == null ? "" : value.ToString());

			lines.Add(line.ToString());
		}



		public virtual int? ExternalBatteryScale {
			set {
				this.externalBatteryScale = value;
			}
			get {
				return externalBatteryScale;
			}
		}


		public virtual int? SamplerInput {
			set {
				this.samplerInput = value;
			}
			get {
				return samplerInput;
			}
		}
	}
}
