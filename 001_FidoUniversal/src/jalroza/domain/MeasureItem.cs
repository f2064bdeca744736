/*
 * Holds one measurement record: its time range and count, type, validity and control codes, and
 * the zone, manager, plant, system and point it belongs to by both ID and name. It also carries an
 * operator, notes, titles and a bitmask of causes. Most members are get/set pairs over protected
 * internal fields, which subclasses and the same assembly can also use directly. The computed
 * members derive a day-based time value in ticks, an average time base, path text and type flags
 * from these fields. recalc fills a default validity code unless the cause mask marks an
 * uninstalled device.
 */
using System;
using System.Text;
using TorneLor.utility;
using FidoUniversal.jalroza.domain.mask;

namespace FidoUniversal.jalroza.domain {
	public class MeasureItem {
	
		protected internal int? measureID;
		protected internal string toolCode;
		protected internal string deviceCode;
		
		/// <summary>
		/// Start of the measurement; getMeasureDateTime works from it, and recalcTimeBase uses it
		/// together with toDateTime and measureNumber.
		/// </summary>
		protected internal DateTime fromDateTime;
		protected internal DateTime toDateTime;
		protected internal int? measureNumber;
		protected internal int? measureValidID;
		protected internal int? measureControlID;
		protected internal int? measureTypeID;
	
		protected internal DateTime creationDateTime;
		protected internal DateTime lastModifiedDateTime;
	
		protected internal string lastModifierUsername;
		protected internal string creatorUsername;

		protected internal string zoneName;
		protected internal int? zoneID;
		protected internal string managerName;
		protected internal int? managerID;
		protected internal string plantName;
		protected internal int? plantID;
		protected internal string systemName;
		protected internal int? systemID;
		protected internal string pointName;
		protected internal int? pointID;
		
		protected internal string plantAuthorityID;
		protected internal string plantRealName;
		protected internal string systemNetOf;

		protected internal int? operatorID;
		protected internal OperatorItem myOperator;
		protected internal string measureNote;
		/// <summary>
		/// Stays null until recalcTimeBase or the TimeBase setter assigns it.
		/// </summary>
		protected internal double? timeBase;

		protected internal string titleText;
		protected internal string subTitleText;
		
		protected internal int? databaseType;

		protected internal int? measureScope;
		protected internal int? measureElectrode;

		protected internal string orderCode;
		
		private int? orderCompleted;

		/// <summary>
		/// Null means no cause recorded; isMeasureCauseMaskSet then answers false, and
		/// pushMeasureCauseMask starts it at 0.
		/// </summary>
		protected internal int? measureCauseMask;
		
		/// <summary>
		/// Only this constructor sets operatorID 1, zero scope and electrode, and the current
		/// creation and modification times. The constructors taking a measure ID do not chain to
		/// it, so on those objects these stay null or default DateTime.
		/// </summary>
		public MeasureItem() : base() {
			this.operatorID = 1;
			this.measureScope = 0;
			this.measureElectrode = 0;
			this.creationDateTime = DateTime.Now;
			this.lastModifiedDateTime = DateTime.Now;
		}

		/// <summary>
		/// Same as the three-argument form with checkTime false, so no next-day shift happens.
		/// </summary>
		public virtual long getMeasureDateTime(long offset, bool onlyday) {
			return getMeasureDateTime(offset, onlyday, false);
		}

		/// <summary>
		/// The next-day shift applies only when onlyday and checkTime are both true and the time of
		/// day is past offset. The result is in ticks with offset added afterwards, converted from
		/// milliseconds to ticks.
		/// </summary>
		public virtual long getMeasureDateTime(long offset, bool onlyday, bool checkTime) {
			DateTime dt = fromDateTime;
			if (onlyday & checkTime) {
				// verifico se sono in un intervallo notturno
				long time = DateUtility.getTimeMillisec(dt);
				if (time > 0 && time > offset) {
					// mi pongo al giorno dopo
					dt = DateUtility.addTime(dt, DateUtility.CALENDAR.DAY_OF_WEEK, 1);
				}
			}

			// The date conversion runs after the optional shift, so it works on the shifted value.
			if (onlyday) {
				dt = DateUtility.toDate(dt);
			}

			// An offset of 3600000 adds 3600000 × 10000 = 36,000,000,000 ticks, one hour.
			return dt.Ticks + offset * TimeSpan.TicksPerMillisecond;
		}
		
		/// <summary>
		/// Whitespace-only titles count as absent.
		/// </summary>
		public virtual bool hasTitles() {
			return (titleText != null && titleText.Trim().Length > 0) || (subTitleText != null && subTitleText.Trim().Length > 0);
		}

		/// <summary>
		/// Each flag compares measureTypeID with one code: 1 here, 0 for BD, 3 for IOFF and 4 for
		/// FIX. A null type makes all four false, and code 2 matches none of them.
		/// </summary>
		public virtual bool REG {
			get {
				return measureTypeID == 1;
			}
		}

		public virtual bool BD {
			get {
				return measureTypeID == 0;
			}
		}

		public virtual bool IOFF {
			get {
				return measureTypeID == 3;
			}
		}

		public virtual bool FIX {
			get {
				return measureTypeID == 4;
			}
		}

		/// <summary>
		/// Null or non-positive IDs are stored as null, whereas the three-argument constructor
		/// keeps the ID as given.
		/// </summary>
		public MeasureItem(int? measureID) {
			this.measureID = ((measureID != null && measureID > 0) ? measureID : (int?) null);
		}

		public MeasureItem(int? measureID, DateTime fromDateTime) : this(measureID) {
			this.fromDateTime = fromDateTime;
		}
	
		public MeasureItem(int? measureID, DateTime fromDateTime, int? pointID) {
			this.measureID = measureID;
			this.fromDateTime = fromDateTime;
			this.pointID = pointID;
		}

		/// <summary>
		/// Takes the tick span per measure, floors it at 1 and divides by 1000. Example: a 10
		/// second range (100,000,000 ticks) over 100 measures gives 1,000,000 and then 1000. A null
		/// count leaves 1. An end before the start floors to 1 and gives 0.001. A count of 0 gives
		/// infinity for a positive range, or NaN for an empty one.
		/// </summary>
		public virtual void recalcTimeBase() {
			DateTime from = this.fromDateTime;
			DateTime to = this.toDateTime;
			int? num = this.measureNumber;
			double time = 1;
			if (num != null) {
				time = (double) (to.Ticks - from.Ticks) / num.Value;
				if (time < 1) {
					time = 1;
				}
				time = time / 1000;
			}
			this.timeBase = time;
		}

		/// <summary>
		/// These checks treat null and non-positive IDs alike as absent.
		/// </summary>
		public virtual bool hasPointID() {
			return (this.pointID != null && this.pointID > 0);
		}
		
		public virtual bool hasSystemID() {
			return (this.systemID != null && this.systemID > 0);
		}

		public virtual bool hasPlantID() {
			return (this.plantID != null && this.plantID > 0);
		}
	
		public virtual bool hasManagerID() {
			return (this.managerID != null && this.managerID > 0);
		}

		public virtual bool hasZoneID() {
			return (this.zoneID != null && this.zoneID > 0);
		}
	
		public virtual int? MeasureID {
			set {
				this.measureID = value;
			}
			get {
				return this.measureID;
			}
		}
	
		public virtual int? PointID {
			set {
				this.pointID = value;
			}
			get {
				return this.pointID;
			}
		}
	
		public virtual string ToolCode {
			set {
				this.toolCode = value;
			}
			get {
				return this.toolCode;
			}
		}
	
		public virtual DateTime FromDateTime {
			set {
				this.fromDateTime = value;
			}
			get {
				return this.fromDateTime;
			}
		}
	
		public virtual DateTime ToDateTime {
			set {
				this.toDateTime = value;
			}
			get {
				return this.toDateTime;
			}
		}
	
		public virtual int? MeasureValidID {
			set {
				this.measureValidID = value;
			}
			get {
				return this.measureValidID;
			}
		}
	
		public virtual int? MeasureControlID {
			set {
				this.measureControlID = value;
			}
			get {
				return this.measureControlID;
			}
		}
	
		public virtual string MeasureNote {
			set {
				this.measureNote = value;
			}
			get {
				return this.measureNote;
			}
		}
	
		public virtual int? OperatorID {
			set {
				this.operatorID = value;
			}
			get {
				return this.operatorID;
			}
		}
	
		/// <summary>
		/// The getter reports a missing count as 0, while recalcTimeBase reads the field and treats
		/// null as no count.
		/// </summary>
		public virtual int? MeasureNumber {
			set {
				this.measureNumber = value;
			}
			get {
				if(this.measureNumber == null) {
					return 0;
				}
				return this.measureNumber;
			}
		}
	
		public virtual DateTime CreationDateTime {
			set {
				this.creationDateTime = value;
			}
			get {
				return this.creationDateTime;
			}
		}
	
		public virtual DateTime LastModifiedDateTime {
			set {
				this.lastModifiedDateTime = value;
			}
			get {
				return this.lastModifiedDateTime;
			}
		}
	
		public virtual int? MeasureTypeID {
			set {
				this.measureTypeID = value;
			}
			get {
				return this.measureTypeID;
			}
		}
	
		public virtual string ZoneName {
			set {
				this.zoneName = value;
			}
			get {
				return this.zoneName;
			}
		}
	
		public virtual string ManagerName {
			set {
				this.managerName = value;
			}
			get {
				return this.managerName;
			}
		}
	
		public virtual string PlantName {
			set {
				this.plantName = value;
			}
			get {
				return this.plantName;
			}
		}
	
		public virtual string SystemName {
			set {
				this.systemName = value;
			}
			get {
				return this.systemName;
			}
		}

		public virtual string PointName {
			set {
				this.pointName = value;
			}
			get {
				return this.pointName;
			}
		}
	
		public virtual int? ZoneID {
			set {
				this.zoneID = value;
			}
			get {
				return this.zoneID;
			}
		}
	
		public virtual int? ManagerID {
			set {
				this.managerID = value;
			}
			get {
				return this.managerID;
			}
		}
		public virtual int? PlantID {
			set {
				this.plantID = value;
			}
			get {
				return this.plantID;
			}
		}
		public virtual int? SystemID {
			set {
				this.systemID = value;
			}
			get {
				return this.systemID;
			}
		}
	
		public virtual OperatorItem Operator {
			set {
				this.myOperator = value;
			}
			get {
				return this.myOperator;
			}
		}
	
		/// <summary>
		/// With the uninstalled-device cause set, the record is left as it is. Otherwise a missing
		/// validity code becomes 0 and an existing one is kept.
		/// </summary>
		public virtual void recalc() {
			if (IMeasureCauseMask.isMaskSet(measureCauseMask, IMeasureCauseMask.CAUSE_UNINSTALLED_DEVICE_MEASURE)) {
				return;
			}
			if (measureValidID == null) {
				measureValidID = 0;
			}
		}
	
		public virtual double? TimeBase {
			set {
				this.timeBase = value;
			}
			get {
				return this.timeBase;
			}
		}

		/// <summary>
		/// Built only when all five names are present, as "/zone/manager/plant/system/point";
		/// otherwise null, which ToString then returns too.
		/// </summary>
		public virtual string PointPath {
			get {
				string path = null;
				if (zoneName != null && managerName != null && plantName != null && systemName != null && pointName != null) {
					StringBuilder sbuffer = new StringBuilder();
					sbuffer.Append("/").Append(zoneName);
					sbuffer.Append("/").Append(managerName);
					sbuffer.Append("/").Append(plantName);
					sbuffer.Append("/").Append(systemName);
					sbuffer.Append("/").Append(pointName);
					path = sbuffer.ToString();
				}
				return path;
			}
		}

		public override string ToString() {
			return PointPath;
		}

		public virtual string TitleText {
			set {
				this.titleText = value;
			}
			get {
				return this.titleText;
			}
		}
	
		public virtual string SubTitleText {
			set {
				this.subTitleText = value;
			}
			get {
				return this.subTitleText;
			}
		}
	
		public virtual string DeviceCode {
			set {
				this.deviceCode = value;
			}
			get {
				return this.deviceCode;
			}
		}
	
		public virtual string PlantAuthorityID {
			set {
				this.plantAuthorityID = value;
			}
			get {
				return this.plantAuthorityID;
			}
		}
	
		public virtual string PlantRealName {
			set {
				this.plantRealName = value;
			}
			get {
				return this.plantRealName;
			}
		}
	
		public virtual string SystemNetOf {
			set {
				this.systemNetOf = value;
			}
			get {
				return this.systemNetOf;
			}
		}

		public virtual int? MeasureScope {
			set {
				this.measureScope = value;
			}
			get {
				return this.measureScope;
			}
		}

		public virtual int? MeasureElectrode {
			set {
				this.measureElectrode = value;
			}
			get {
				return this.measureElectrode;
			}
		}
	
		public virtual string OrderCode {
			set {
				this.orderCode = value;
			}
			get {
				return this.orderCode;
			}
		}
	
		public virtual string LastModifierUsername {
			set {
				this.lastModifierUsername = value;
			}
			get {
				return this.lastModifierUsername;
			}
		}
	
		public virtual string CreatorUsername {
			set {
				this.creatorUsername = value;
			}
			get {
				return this.creatorUsername;
			}
		}

		public virtual int? MeasureCauseMask {
			set {
				this.measureCauseMask = value;
			}
			get {
				return this.measureCauseMask;
			}
		}

		/// <summary>
		/// A null mask is started at 0 before the bits are set or cleared according to set.
		/// </summary>
		public virtual void pushMeasureCauseMask(int mask, bool set) {
			if (this.measureCauseMask == null) {
				this.measureCauseMask = 0;
			}
			this.measureCauseMask = BitMaskUtility.setBitSet(mask, this.measureCauseMask ?? 0, set);
		}

		/// <summary>
		/// A null mask answers false for any bits without calling BitMaskUtility.
		/// </summary>
		public virtual bool isMeasureCauseMaskSet(int mask) {
			if (this.measureCauseMask != null) {
				return BitMaskUtility.areBitsSet(mask, this.measureCauseMask ?? 0);
			}
			return false;
		}

		public virtual int? OrderCompleted {
			set {
				this.orderCompleted = value;
			}
			get {
				return orderCompleted;
			}
		}

		/// <summary>
		/// Private like orderCompleted, so subclasses reach it only through MeasureModeID.
		/// </summary>
		private int? measureModeID;

		public virtual int? MeasureModeID {
			set {
				this.measureModeID = value;
			}
			get {
				return this.measureModeID;
			}
		}
	}
}
