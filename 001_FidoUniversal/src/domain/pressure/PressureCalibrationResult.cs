/*
 * Sorts calibration items into calibrated and not-calibrated lists of sensors, transmitters and
 * temperatures, and exposes summary flags and printable lists. Setting Calibration groups the
 * items by sampler ID and places each item in one of four slots by its sampler input. Slot 0 goes
 * to checkTrasmitters; slots 1 and 2 go to checkSensors, or slot 3 to checkTemperatures. The All,
 * None and NotCalibrated properties then compare list sizes with fixed counts: 6 sensors, 8
 * transmitters and 2 temperatures.
 */
using System.Collections.Generic;

using GalviNia.domain;

using TorneLor.utility;
using TorneLor.util;

namespace FidoUniversal.domain.pressure
{
	public class PressureCalibrationResult
	{
		/// <summary>
		/// The capacities 6, 8 and 2 match the counts the All properties test. error starts false,
		/// so Success reads true before Calibration is ever set.
		/// </summary>
		public PressureCalibrationResult()
			{
			listSensorsCalibrated = new List<int?>(6);

			listTrasmittersCalibrated = new List<int?>(8);

			listTemperaturesCalibrated = new List<int?>(2);

			listSensorsNotCalibrated = new List<int?>(6);

			listTrasmittersNotCalibrated = new List<int?>(8);

			listTemperaturesNotCalibrated = new List<int?>(2);

			noCalibration = false;
		}

		private bool error;

		private bool parsingIncomplete;

		private IList<int?> listSensorsCalibrated;

		private IList<int?> listTrasmittersCalibrated;

		private IList<int?> listTemperaturesCalibrated;

		private IList<int?> listSensorsNotCalibrated;

		private IList<int?> listTrasmittersNotCalibrated;

		private IList<int?> listTemperaturesNotCalibrated;

		private bool noCalibration;

		/// <summary>
		/// Both flags start true, so a null or empty collection leaves error set and Success false.
		/// Results are added to the existing lists, which are not cleared first, so a second set
		/// adds to the first.
		/// </summary>
		public virtual ICollection<PressureCalibrationItem> Calibration {
			set {
				error = true;
				parsingIncomplete = true;

				if (value != null && value.Count > 0)
				{
					error = false;
					parsingIncomplete = false;


					// Builds one list of items per SamplerID, with the key taken by getKey below.
					IDictionary<int?, IList<PressureCalibrationItem>> map = new MapListGeneratorAnonymousInnerClassHelper(this, value).HashMap;

					int totEntries = 0;
					int? key = null;
					PressureCalibrationItem[] arrayCalibration = null;

					IList<PressureCalibrationItem> list = null;
					foreach (int? i in map.Keys)
					{
						key = i;
						list = map[key];

						if (list != null && list.Count > 0)
						{
							// A sampler with fewer than four items can't fill all four slots. The
							// result is marked incomplete, but the items that are present are
							// still checked.
							if (list.Count < 4)
							{
								parsingIncomplete = true;
							}

							PressureCalibrationItem item = null;
							arrayCalibration = new PressureCalibrationItem[4];

							foreach (PressureCalibrationItem i2 in list)
							{
								item = i2;

								if (item == null 
										|| !item.Valid 
										|| !item.ValidSamplerInput)
								{
									parsingIncomplete = true;
								}										
								else
								{										
									if (item.SamplerInput != null)
									{
										// SamplerInput is the index into the four-slot array; a
										// later item with the same input replaces an earlier one.
										arrayCalibration[item.SamplerInput.Value] = item;
									}
								}									
							}


							checkTrasmitters(key, arrayCalibration[0]);

							// Keys below 6 are sensors and use slots 1 and 2; other keys use slot
							// 3 as a temperature. A null key fails the lifted comparison and takes
							// the temperature branch.
							if (key < 6)
							{
								checkSensors(key, arrayCalibration[1], arrayCalibration[2]);
							}
							else
							{
								checkTemperatures(key, arrayCalibration[3]);
							}										
						}

						// Every key counts, even one whose list is empty, so fewer than 8 distinct
						// sampler IDs marks the result incomplete.
						totEntries++;
					}

					if (totEntries < 8)
					{
						parsingIncomplete = true;
					}
				}	
			}
		}



		/// <summary>
		/// A sensor is calibrated only when both its items are. If either item is missing, the
		/// sensor goes in neither list. Key 0 is reported as 1.
		/// </summary>
		private void checkSensors (int? samplerID, 
			PressureCalibrationItem item1, PressureCalibrationItem item2)
		{
			if (item1 != null && item2 != null)
			{
				IList<int?> list = item1.Calibrated && item2.Calibrated
					? listSensorsCalibrated
						: listSensorsNotCalibrated;

					list.Add(samplerID == null ? null 
						: new int?(samplerID.Value + 1));
			}
		}



		/// <summary>
		/// Transmitter numbers are key + 1, so keys 0 to 7 become 1 to 8; a missing slot 0 item
		/// adds nothing.
		/// </summary>
		private void checkTrasmitters (int? samplerID, 
			PressureCalibrationItem item)
		{
			if (item != null)
			{
				IList<int?> list = item.Calibrated
					? listTrasmittersCalibrated
						: listTrasmittersNotCalibrated;

					list.Add(samplerID == null ? null 
						: new int?(samplerID.Value + 1));
			}
		}



		/// <summary>
		/// Temperature numbers are key - 5, so keys 6 and 7 become 1 and 2.
		/// </summary>
		private void checkTemperatures (int? samplerID, 
			PressureCalibrationItem item)
		{
			if (item != null)
			{
				IList<int?> list = item.Calibrated
					? listTemperaturesCalibrated
						: listTemperaturesNotCalibrated;

				list.Add(samplerID == null ? null 
					: new int?(samplerID.Value - 5));
			}
		}



		private class MapListGeneratorAnonymousInnerClassHelper : MapListGenerator<int?, PressureCalibrationItem>
		{
			private readonly PressureCalibrationResult outerInstance;

			public MapListGeneratorAnonymousInnerClassHelper(PressureCalibrationResult outerInstance, ICollection<PressureCalibrationItem> list) : base(list, new int?(3))
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Groups items by their SamplerID, so items with equal IDs share one list in the
			/// Calibration setter.
			/// </summary>
			public override int? getKey (PressureCalibrationItem item)
			{
				return item.SamplerID;
			}
		}

		public virtual bool ParsingIncomplete {
			set {
				this.parsingIncomplete = value;
			}
			get {
				return parsingIncomplete;
			}
		}







		public virtual IList<int?> ListSensorsCalibrated {
			set {
				this.listSensorsCalibrated = value;
			}
			get {
				return listSensorsCalibrated;
			}
		}



		public virtual IList<int?> ListSensorsNotCalibrated {
			set {
				this.listSensorsNotCalibrated = value;
			}
			get {
				return listSensorsNotCalibrated;
			}
		}



		public virtual IList<int?> ListTemperaturesCalibrated {
			set {
				this.listTemperaturesCalibrated = value;
			}
			get {
				return listTemperaturesCalibrated;
			}
		}



		public virtual IList<int?> ListTemperaturesNotCalibrated {
			set {
				this.listTemperaturesNotCalibrated = value;
			}
			get {
				return listTemperaturesNotCalibrated;
			}
		}



		public virtual IList<int?> ListTrasmittersCalibrated {
			set {
				this.listTrasmittersCalibrated = value;
			}
			get {
				return listTrasmittersCalibrated;
			}
		}



		public virtual IList<int?> ListTrasmittersNotCalibrated {
			set {
				this.listTrasmittersNotCalibrated = value;
			}
			get {
				return listTrasmittersNotCalibrated;
			}
		}
		/// <summary>
		/// True once at least 6 entries are in the calibrated sensor list, whichever entries they
		/// are.
		/// </summary>
		public virtual bool AllSensorsCalibrated
		{
			get
			{
				return listSensorsCalibrated.Count >= 6;
			}
		}

		public virtual bool AllTrasmittersCalibrated
		{
			get
			{
				return listTrasmittersCalibrated.Count >= 8;
			}
		}

		public virtual bool AllTemperaturesCalibrated
		{
			get
			{
				return listTemperaturesCalibrated.Count >= 2;
			}
		}

		/// <summary>
		/// The None properties look only at the calibrated lists, so a result with nothing checked
		/// at all also counts as none calibrated.
		/// </summary>
		public virtual bool NoneSensorsCalibrated
		{
			get
			{
				return listSensorsCalibrated.Count == 0;
			}
		}

		public virtual bool NoneTrasmittersCalibrated
		{
			get
			{
				return listTrasmittersCalibrated.Count == 0;
			}
		}

		public virtual bool NoneTemperaturesCalibrated
		{
			get
			{
				return listTemperaturesCalibrated.Count == 0;
			}
		}


		public virtual bool SensorsNotCalibrated
		{
			get
			{
				return listSensorsNotCalibrated.Count > 0;
			}
		}

		public virtual bool TrasmittersNotCalibrated
		{
			get
			{
				return listTrasmittersNotCalibrated.Count > 0;
			}
		}

		public virtual bool TemperaturesNotCalibrated
		{
			get
			{
				return listTemperaturesNotCalibrated.Count > 0;
			}
		}


		/// <summary>
		/// Null or empty lists print as a single dash; otherwise the items are joined with a comma
		/// and space.
		/// </summary>
		public virtual string getListText (IList<int?> list)
		{
			if (list == null || list.Count == 0)
			{
				return "-";
			}
			return StringUtility.getListObject(list, ", ");
		}



		public virtual string ListSensorsCalibratedText
		{
			get
			{
				return getListText(listSensorsCalibrated);
			}
		}

		public virtual string ListTrasmittersCalibratedText
		{
			get
			{
				return getListText(listTrasmittersCalibrated);
			}
		}

		public virtual string ListTemperaturesCalibratedText
		{
			get
			{
				return getListText(listTemperaturesCalibrated);
			}
		}

		public virtual bool NoCalibration {
			set {
				noCalibration = value;
			}
			get {
				return noCalibration;
			}
		}

		/// <summary>
		/// Reflects only error, which is cleared whenever the Calibration collection is non-empty;
		/// gaps show in ParsingIncomplete, not here.
		/// </summary>
		public virtual bool Success {
			get {
				return !error;
			}
		}
	}
}
