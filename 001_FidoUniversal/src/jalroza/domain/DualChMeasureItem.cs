/*
 * Holds a two-channel measurement: each channel has a OneChMeasureItem with summary values and a
 * list of raw value items, and a validity flag is derived from the first channel. MeasureReader
 * fills the raw lists through load, and MeasureWriter writes the item out through store.
 * createCalculator picks a calculator from the type of each list's first element, and that
 * calculator turns the list into the channel's summary. recalc runs those calculators before it
 * reads channel1's Max, Avg, Min, MaxLevel and MaxLevelOutTime. pushMeasure, popMeasure and
 * clearMeasure forward to the file system by point and measure ID. When popMeasure or clearMeasure
 * succeeds, the affected channel is reloaded and recalculated.
 */
namespace FidoUniversal.jalroza.domain
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;

	using DateFormatter = TorneLor.util.DateFormatter;
	using CollectionUtility = TorneLor.utility.CollectionUtility;
	using DateUtility = TorneLor.utility.DateUtility;
	using MeasureWriter = FidoUniversal.jalroza.util.MeasureWriter;
	using CalculateListFixMeasureValue = FidoUniversal.jalroza.util.CalculateListFixMeasureValue;
	using CalculateListMeasureValue = FidoUniversal.jalroza.util.CalculateListMeasureValue;
	using CalculateListResampledMeasureValue = FidoUniversal.jalroza.util.CalculateListResampledMeasureValue;
	using ICalculateListBaseMeasureValue = FidoUniversal.jalroza.util.ICalculateListBaseMeasureValue;
	using MeasureReader = FidoUniversal.jalroza.util.MeasureReader;
	using IMeasureCauseMask = FidoUniversal.jalroza.domain.mask.IMeasureCauseMask;


	/// <summary>
	/// CompareTo orders instances by FromDateTime, so sorting a list of them arranges measures by
	/// start time.
	/// </summary>
	public class DualChMeasureItem : MeasureItem, IComparable<DualChMeasureItem>
	{

		/// <summary>
		/// Summary for the first channel; recalc, the three consistency checks and UniqueKey read
		/// only this channel.
		/// </summary>
		protected internal OneChMeasureItem channel1;

		protected internal OneChMeasureItem channel2;

		protected internal bool existDA1;

		protected internal bool existDA2;

		/// <summary>
		/// Raw value items for the first channel; the type of the first item decides which
		/// calculator processes the whole list.
		/// </summary>
		protected internal IList listCh1MeasureValue;

		protected internal IList listCh2MeasureValue;


		/// <summary>
		/// Set by store from the writer's Filepath after writing; it stays null until then unless
		/// DaxFilepath is assigned.
		/// </summary>
		private string daxFilepath;

		/// <summary>
		/// Creates empty channels and empty value lists, so the has checks return false from the
		/// start.
		/// </summary>
		public DualChMeasureItem() : base()
		{
			this.channel1 = new OneChMeasureItem();
			this.channel2 = new OneChMeasureItem();
			this.listCh1MeasureValue = new List<object>();
			this.listCh2MeasureValue = new List<object>();
		}


		/// <summary>
		/// Clears and drops both value lists, after which the has checks report false and
		/// MeasureValueSize returns 0; the channel summaries are kept.
		/// </summary>
		public virtual void dispose()
		{
			if (listCh1MeasureValue != null)
			{
				listCh1MeasureValue.Clear();
				listCh1MeasureValue = null;
			}

			if (listCh2MeasureValue != null)
			{
				listCh2MeasureValue.Clear();
				listCh2MeasureValue = null;
			}
		}

		/// <summary>
		/// Returns how many values contains th measure
		/// </summary>
		/// <returns> how many values contains th measure
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual int MeasureValueSize
		{
			get
			{
				// Channel 2's count is used only when channel 1 has none: 0 and 120 items give
				// 120, while 50 and 120 give 50.
				int size = listCh1MeasureValue == null ? 0 : listCh1MeasureValue.Count;
				if (size <= 0)
				{
					size = listCh2MeasureValue == null ? 0 : listCh2MeasureValue.Count;
				}
				return size;
			}
		}

		/// <summary>
		/// Returns a string where the manager name and plant name are concated with a slash character ('/'). </br>
		/// The format usually is: managerName/plantName.<br/>
		/// </summary>
		/// <returns> a string with path
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual string UnitName
		{
			get
			{
				// A null name appends nothing, so a missing manager yields "/" followed by the
				// plant name.
				StringBuilder buff = new StringBuilder();
				buff.Append(managerName).Append("/").Append(plantName);
				return buff.ToString();
			}
			set
			{
				// Without a slash the whole value stays as plant name with no manager; with
				// "m/p/x" the first two fields win, giving manager m and plant p.
				managerName = null;
				plantName = value;
    
				try
				{
					string[] fields = value.Split(new char[]{'/'});
					if (fields != null && fields.Length >= 2)
					{
						managerName = fields[0];
						plantName = fields[1];
					}
				}
				catch (Exception)
				{
					// A null value makes Split throw, which lands here and leaves manager and
					// plant both null.
					managerName = null;
					plantName = value;
				}
			}
		}

		/// <summary>
		/// Returns true if it owns at least one measure value in the first channel. </summary>
		/// <returns> true if it owns at least one measure value in the first channel
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual bool hasListCh1MeasureValue()
		{
			return (listCh1MeasureValue != null && listCh1MeasureValue.Count > 0) ? true : false;
		}
		/// <summary>
		/// Returns true if it owns at least one measure value in the second channel. </summary>
		/// <returns> true if it owns at least one measure value in the second channel
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual bool hasListCh2MeasureValue()
		{
			return (listCh2MeasureValue != null && listCh2MeasureValue.Count > 0) ? true : false;
		}
		/// <summary>
		/// Returns true if it hold at least one measure value. </summary>
		/// <returns> true if it hold at least one measure value
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual bool hasFiles()
		{
			bool ch1 = (listCh1MeasureValue != null && listCh1MeasureValue.Count > 0) ? true : false;
			bool ch2 = (listCh2MeasureValue != null && listCh2MeasureValue.Count > 0) ? true : false;

			return (ch1 || ch2) ? true : false;
		}

		/// <summary>
		/// Returns true if it hold at least one measure value in first channel. </summary>
		/// <returns> true if it hold at least one measure value in first channel
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual bool hasFilesOnChannelOne()
		{
			return (listCh1MeasureValue != null && listCh1MeasureValue.Count > 0) ? true : false;
		}

		/// <summary>
		/// Returns true if it hold at least one measure value in second channel. </summary>
		/// <returns> true if it hold at least one measure value in second channel
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual bool hasFilesOnChannelTwo()
		{
			return (listCh2MeasureValue != null && listCh2MeasureValue.Count > 0) ? true : false;
		}





		/// <summary>
		/// Calculates various derivated values based on first and second channel.
		/// @since 1.0.0
		/// </summary>
		public override void recalc()
		{

			// When the CAUSE_UNINSTALLED_DEVICE_MEASURE bit is set in measureCauseMask, nothing is
			// recalculated and measureValidID keeps its value.
			if (IMeasureCauseMask.isMaskSet(measureCauseMask, IMeasureCauseMask.CAUSE_UNINSTALLED_DEVICE_MEASURE))
			{
				return;
			}

			base.recalc();

			if (hasFiles())
			{
				// Channel summaries are refreshed from the raw lists first, since the checks below
				// read channel1's values; recalcFiles also turns a null measureValidID into 0.
				recalcFiles(MeasureReader.BOTH_CHANNELS);
			}

			if (channel1 == null)
			{
				this.measureValidID = 0;
				return;
			}

			bool valid = false;

			string unit = channel1.MeasureUnit;
			// Without a unit the method returns early, keeping whatever validity recalcFiles or
			// earlier code set.
			if (unit == null)
			{
				return;
			}
			unit = unit.ToLower().Trim();
			// Only units starting with "v" or "ddp", after lowercasing and trimming, are judged
			// here; other units keep the prior validity.
			if ((!unit.StartsWith("v", StringComparison.Ordinal)) && (!unit.StartsWith("ddp", StringComparison.Ordinal)))
			{
				return;
			}

			// The value to test is Max, else Avg, else Min, skipping null and NaN at each step; if
			// all three are unusable, validity is left as it was.
			double? mVal = channel1.Max;
			double? mMaxLevel = channel1.MaxLevel;
			if (mVal == null || double.IsNaN(mVal.Value))
			{
				mVal = channel1.Avg;
				if (mVal == null || double.IsNaN(mVal.Value))
				{
					mVal = channel1.Min;
				}
			}

			if (mVal == null || double.IsNaN(mVal.Value))
			{
				return;
			}
			double mValue = mVal.Value;

			// -0.85 is the threshold used when MaxLevel is null or NaN.
			double mLevel = -0.85;
			if (mMaxLevel != null && !double.IsNaN(mMaxLevel.Value))
			{
				mLevel = mMaxLevel.Value;
			}

			// A null or NaN MaxLevelOutTime counts as 0, which passes the 3600 limits below.
			double? mTime = channel1.MaxLevelOutTime;
			if (mTime == null || double.IsNaN(mTime.Value))
			{
				mTime = 0.0;
			}
			// Control 0 with type 0, and type 3, need the value at or below the level: Max -0.9
			// against level -0.85 is valid, while -0.8 is not. Control 1 with type 0 needs an out
			// time of at most 3600. Type 1 needs that too, plus a measureNumber that is null, at
			// most 1 or at least 72000. Any other combination, including a null type, gives 0.
			if (measureControlID == 0 && measureTypeID == 0)
			{
				valid = mValue <= mLevel;
			}
			else if (measureControlID == 1 && measureTypeID == 0)
			{
				valid = mTime <= 3600;
			}
			else if (measureTypeID == 1)
			{
				if (mTime <= 3600 && (measureNumber == null || (measureNumber <= 1 || measureNumber >= 72000)))
				{
					valid = true;
				}
				else
				{
					valid = false;
				}
			}
			else if (measureTypeID == 3)
			{
				valid = mValue <= mLevel;
			}
			measureValidID = valid ? 1 : 0;
		}






		public override string ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.Append("POINT_ID=[").Append(pointID).Append("] DATE=[");
			buf.Append(DateFormatter.toLocaleDateTime(fromDateTime)).Append("] TYPE=[").Append(measureTypeID).Append("] NOTE=[").Append(measureNote).Append("]");
			return buf.ToString();
		}

		/// <summary>
		/// Unlike the parameterless constructor, this one leaves both value lists null; the has
		/// checks and MeasureValueSize treat null as empty.
		/// </summary>
		public DualChMeasureItem(int? measureID) : base(measureID)
		{
			this.channel1 = new OneChMeasureItem();
			this.channel2 = new OneChMeasureItem();
		}

		/// <summary>
		/// Return the first channel measure </summary>
		/// <returns> the first channel measure
		/// 
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual OneChMeasureItem Channel1
		{
			get
			{
				return channel1;
			}
			set
			{
				this.channel1 = value;
			}
		}

		/// <summary>
		/// Return the second channel measure </summary>
		/// <returns> the second channel measure
		/// 
		/// @since 1.0.0 </returns>
		/// <member></member>
		public virtual OneChMeasureItem Channel2
		{
			get
			{
				return channel2;
			}
			set
			{
				this.channel2 = value;
			}
		}




		/// <summary>
		/// Reads o.FromDateTime, so a null argument throws NullReferenceException.
		/// </summary>
		public virtual int CompareTo(DualChMeasureItem o)
		{
			return FromDateTime.CompareTo(o.FromDateTime);
		}




		public virtual DateTime MeasureDate
		{
			get
			{
				return FromDateTime;
			}
		}

		public virtual bool ExistDA1
		{
			get
			{
				return existDA1;
			}
			set
			{
				this.existDA1 = value;
			}
		}

		public virtual bool ExistDA2
		{
			get
			{
				return existDA2;
			}
			set
			{
				this.existDA2 = value;
			}
		}

		public virtual IList ListCh1MeasureValue
		{
			get
			{
				return listCh1MeasureValue;
			}
			set
			{
				this.listCh1MeasureValue = value;
			}
		}

		public virtual IList ListCh2MeasureValue
		{
			get
			{
				return listCh2MeasureValue;
			}
			set
			{
				this.listCh2MeasureValue = value;
			}
		}



		public virtual void store(IJalroZaFileSystem fileSystem)
		{

			MeasureWriter measureWriter = new MeasureWriter(this, fileSystem);
			measureWriter.execute();
			daxFilepath = measureWriter.Filepath;
		}




		public virtual void load(IJalroZaFileSystem fileSystem)
		{
			load(fileSystem, MeasureReader.BOTH_CHANNELS);
		}


		/// <summary>
		/// channelID is handed to MeasureReader, which fills this item; the one-argument overload
		/// passes BOTH_CHANNELS.
		/// </summary>
		public virtual void load(IJalroZaFileSystem fileSystem, int channelID)
		{
			new MeasureReader(this, fileSystem, channelID).execute();
		}






		/// <summary>
		/// BOTH_CHANNELS selects both channels, FIRST_CHANNEL or SECOND_CHANNEL just one, and any
		/// other ID neither. A null or empty list gets no calculator and leaves that channel's
		/// summary as it was.
		/// </summary>
		private void recalcFiles(int channelID)
		{
			bool firstChannel = ((channelID == MeasureReader.BOTH_CHANNELS) || (channelID == MeasureReader.FIRST_CHANNEL));
			bool secondChannel = ((channelID == MeasureReader.BOTH_CHANNELS) || (channelID == MeasureReader.SECOND_CHANNEL));
			bool validMeasure = !IMeasureCauseMask.isMaskSet(measureCauseMask, IMeasureCauseMask.CAUSE_UNINSTALLED_DEVICE_MEASURE);

			if (firstChannel)
			{
				ICalculateListBaseMeasureValue createCalc = createCalculator(listCh1MeasureValue, channel1);
				if (createCalc != null)
				{
					createCalc.execute();
				}

				// For type 1 with control 1, validity comes from channel 1's out time after its
				// calculator has run: 1800 gives 1 and 4000 gives 0. A null time or a set
				// CAUSE_UNINSTALLED_DEVICE_MEASURE bit leaves it unchanged.
				if (measureTypeID == 1 && measureControlID == 1)
				{
					double? mTime = (channel1 != null) ? channel1.MaxLevelOutTime : null;

					if (mTime != null)
					{
						double mTime0 = mTime.Value;
						if (validMeasure)
						{
							this.measureValidID = (mTime0 <= 3600) ? 1 : 0;
						}
					}
				}
			}


			if (secondChannel)
			{
				ICalculateListBaseMeasureValue createCalc = createCalculator(listCh2MeasureValue, channel2);
				if (createCalc != null)
				{
					createCalc.execute();
				}
			}


			// Ensures measureValidID is non-null after any recalculation.
			if (!measureValidID.HasValue)
			{
				measureValidID = 0;
			}
		}


		protected internal virtual ICalculateListBaseMeasureValue createCalculator(IList listValue, OneChMeasureItem channel)
		{
			ICalculateListBaseMeasureValue calculator = null;
			if (listValue != null && listValue.Count > 0)
			{
				object firstMeasure = listValue[0];
				if (firstMeasure is FixMeasureValueItem)
				{
					calculator = new CalculateListFixMeasureValue((IList<FixMeasureValueItem>)listValue, this, channel);
				}
				else if (firstMeasure is ResampledMeasureValueItem)
				{
					calculator = new CalculateListResampledMeasureValue((IList<ResampledMeasureValueItem>)listValue, this, channel);
				}
				else if (firstMeasure is MeasureValueItem)
				{
					calculator = new CalculateListMeasureValue(CollectionUtility.convertList<MeasureValueItem>(listValue), this, channel);
				}
			}
			return calculator;
		}



		public virtual bool pushMeasure(IJalroZaFileSystem fileSystem, int channelID)
		{
			return fileSystem.pushMeasure(pointID, measureID, channelID);
		}

		/// <summary>
		/// With all set, popping repeats until the file system returns false. The reload and
		/// recalculation run once, and only if the first pop succeeded.
		/// </summary>
		public virtual bool popMeasure(IJalroZaFileSystem fileSystem, int channelID, bool all)
		{
			bool result = fileSystem.popMeasure(pointID, measureID, channelID);
			if (all)
			{
				bool others = result;
				while (others)
				{
					others = fileSystem.popMeasure(pointID, measureID, channelID);
				}
			}

			if (result)
			{
				load(fileSystem, channelID);
				recalcFiles(channelID);
			}
			return result;
		}



		public virtual bool clearMeasure(IJalroZaFileSystem fileSystem, int channelID)
		{
			bool result = fileSystem.clearMeasure(pointID, measureID, channelID);
			if (result)
			{
				load(fileSystem, channelID);
				recalcFiles(channelID);
			}
			return result;
		}




		public virtual int getMeasureRevision(IJalroZaFileSystem fileSystem, int channelID)
		{
			return fileSystem.getMeasureRevision(pointID, measureID, channelID);
		}



		public virtual bool hasMeasureDA1()
		{
			return true;
		}

		public virtual bool hasMeasureDA2()
		{
			return true;
		}




		/// <summary>
		/// Copies one channel into destination's first-channel slot, so a channel-2 source becomes
		/// channel 1 of the result; destination's second channel is left as it was. The same
		/// channel object and value list are handed to the setters rather than copies. A null
		/// destination is replaced by a new item.
		/// </summary>
		public virtual DualChMeasureItem cloneChannelMeasure(DualChMeasureItem destination, bool firstChannel)
		{
			if (destination == null)
			{
				destination = new DualChMeasureItem();
			}

			if (firstChannel)
			{
				destination.Channel1 = this.channel1;
				destination.ExistDA1 = this.existDA1;
				destination.ListCh1MeasureValue = this.listCh1MeasureValue;
			}
			else
			{
				destination.Channel1 = this.channel2;
				destination.ExistDA1 = this.existDA2;
				destination.ListCh1MeasureValue = this.listCh2MeasureValue;
			}

			destination.MeasureID = measureID;
			destination.ToolCode = toolCode;
			destination.DeviceCode = deviceCode;
			destination.FromDateTime = fromDateTime;
			destination.ToDateTime = toDateTime;
			destination.MeasureNumber = measureNumber;
			destination.MeasureValidID = measureValidID;
			destination.MeasureControlID = measureControlID;
			destination.MeasureTypeID = measureTypeID;
			destination.CreationDateTime = creationDateTime;
			destination.LastModifiedDateTime = lastModifiedDateTime;
			destination.ZoneName = zoneName;
			destination.ZoneID = zoneID;
			destination.ManagerName = managerName;
			destination.ManagerID = managerID;
			destination.PlantName = plantName;
			destination.PlantID = plantID;
			destination.SystemName = systemName;
			destination.SystemID = systemID;
			destination.PointName = pointName;
			destination.PointID = pointID;
			destination.PlantAuthorityID = plantAuthorityID;
			destination.PlantRealName = plantRealName;
			destination.SystemNetOf = systemNetOf;
			destination.OperatorID = operatorID;
			destination.MeasureNote = measureNote;
			destination.TimeBase = timeBase;
			destination.TitleText = titleText;
			destination.SubTitleText = subTitleText;
			destination.MeasureScope = measureScope;
			destination.MeasureElectrode = measureElectrode;
			destination.MeasureCauseMask = measureCauseMask;
			destination.OrderCode = orderCode;
			return destination;
		}

		/// <summary>
		/// True only for type 1 with MeasureNumber 86400 (24*60*60) and a FromDateTime at exactly
		/// 00:00:00; a null anywhere along the way gives false.
		/// </summary>
		public virtual bool CommonTrackEqualReport
		{
			get
			{
				bool result = false;
				if (MeasureTypeID != null)
				{
					if (MeasureTypeID == 1)
					{
						if (MeasureNumber != null)
						{
							if (MeasureNumber == 24 * 60 * 60)
							{
								if (DateUtility.getHour(FromDateTime) == 0 && DateUtility.getMinute(FromDateTime) == 0 && DateUtility.getSecond(FromDateTime) == 0)
								{
									result = true;
								}
							}
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Joins point name, start time, control ID, type ID and channel 1's unit between "__!!__"
		/// markers, with "_!!_" between control and type. A null channel1 writes the text NULL,
		/// while a null unit appends nothing.
		/// </summary>
		public virtual string UniqueKey
		{
			get
			{
				StringBuilder buff = new StringBuilder();
				buff.Append("__!!__").Append(pointName).Append("__!!__").Append(DateFormatter.toLocaleDateTime(fromDateTime)).Append("__!!__").Append(measureControlID).Append("_!!_").Append(measureTypeID).Append("__!!__");
				string unit = (channel1 == null) ? "NULL" : channel1.MeasureUnit;
				buff.Append(unit).Append("__!!__");
				return buff.ToString();
			}
		}


		/// <summary>
		/// True when channel1 is null or a known pair is out of order: avg or min above max, or min
		/// above avg, with nulls skipping their comparisons. For example, max 5 with avg 6 is
		/// inconsistent, and so is null max with avg 3 and min 4.
		/// </summary>
		public virtual bool hasInconsistentValues()
		{
			bool result = channel1 == null;
			if (!result)
			{
				double? max = channel1.Max;
				double? avg = channel1.Avg;
				double? min = channel1.Min;
				if (max != null)
				{
					result = (avg != null && avg > max);
					if (!result)
					{
						result = (min != null && min > max);
					}
				}
				if (!result)
				{
					result = (avg != null && min != null && min > avg);
				}
			}
			return result;
		}

		/// <summary>
		/// True when channel1 is null, or when all three values are present and Max exceeds
		/// MaxLevel while MaxLevelOutTime is exactly 0; any null among them gives false.
		/// </summary>
		public virtual bool hasInconsistentTfsMax()
		{
			bool result = channel1 == null;
			if (!result)
			{
				double? max = channel1.Max;
				double? tfs = channel1.MaxLevelOutTime;
				double? tms = channel1.MaxLevel;
				if (max != null && tfs != null && tms != null)
				{
					result = ((max > tms) && (tfs == 0));
				}
			}
			return result;
		}

		/// <summary>
		/// True when channel1 is null, or when all four values are present and exactly 0; any null
		/// among them gives false.
		/// </summary>
		public virtual bool hasZeroValues()
		{
			bool result = channel1 == null;
			if (!result)
			{
				double? max = channel1.Max;
				double? avg = channel1.Avg;
				double? min = channel1.Min;
				double? tfsDuration = channel1.MaxLevelOutTime;
				if (max != null && avg != null && min != null && tfsDuration != null)
				{
					result = ((max == 0) && (avg == 0) && (min == 0) && (tfsDuration == 0));
				}
			}
			return result;
		}

		public virtual string DaxFilepath
		{
			get
			{
				return daxFilepath;
			}
			set
			{
				this.daxFilepath = value;
			}
		}
	}
}
