/*
 * Carries the criteria for installation searches: one optional ID each for zone, manager, plant,
 * system and point, plus a device ID, a text pattern, an exclusion list, a result limit and two
 * switches. The chained Set properties read the five IDs to pick a single active level, testing
 * zone first and point last, so callers only need to check which flag is true. Every field stays
 * null or false until assigned, except the exclusion list, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace FidoUniversal.domain.Filters
{
    public class FilterInstallation
    {
        public const int DEFAULT_MAX_RESULTS = 30;

        private Int32? zoneID = null;
        private Int32? managerID = null;
        private Int32? plantID = null;
        private Int32? systemID = null;
        private Int32? pointID = null;

        private Int32? deviceID = null;
        private String searchElementLike = null;

        private String point = null;
        private Int32? maxResults = null;
        private IList<Int32?> notInList;
        private bool dotSearch = false;
        private bool orderByPoint = false;

        public FilterInstallation()
        {
            orderByPoint = false;
            // Starts empty so NotInListSet is false until IDs are added; the setter can still
            // replace it with null, which NotInListSet also treats as unset.
            notInList = new List<Int32?>();
        }

        /// <summary>
        /// True only when none of the five level IDs is set; DeviceID, Point, SearchElementLike and
        /// the switches do not affect it.
        /// </summary>
        public virtual bool NetSet
        {
            get
            {
                bool set = true;
                if (zoneID != null || managerID != null || plantID != null || systemID != null || pointID != null)
                    set = false;
                return set;
            }
        }

        /// <summary>
        /// NetSet is false whenever zoneID is set, so this is true exactly when zoneID is non-null.
        /// </summary>
        public virtual bool ZoneSet
        {
            get
            {
                bool set = false;
                if (!NetSet && zoneID != null)
                    set = true;
                return set;
            }
        }

        public virtual bool ManagerSet { 
            get { 
                bool set = false; 
                if ((!NetSet && !ZoneSet) && managerID != null)
                    set = true; 
                return set; 
            } 
        }

        /// <summary>
        /// Each flag requires every earlier flag to be false, so at most one is true and the first
        /// non-null ID in zone, manager, plant, system, point order wins. Example: zoneID null,
        /// managerID 4, plantID 7 gives ManagerSet true and PlantSet false.
        /// </summary>
        public virtual bool PlantSet { 
            get { 
                bool set = false; 
                if ((!NetSet && !ZoneSet && !ManagerSet) && plantID != null)
                    set = true;  
                return set; 
            } 
        }

        public virtual bool SystemSet {
            get { 
                bool set = false;
                if ((!NetSet && !ZoneSet && !ManagerSet && !PlantSet) && systemID != null)
                    set = true;
                return set; 
            }
        }

        public virtual bool PointSet{ 
            get { 
                bool set = false; 
                if ((!NetSet && !ZoneSet && !ManagerSet && !PlantSet && !SystemSet) && pointID != null)
                    set = true;
                return set; 
            } 
        }

        /// <summary>
        /// True only for a non-null list with at least one entry; a null or empty list counts as
        /// unset.
        /// </summary>
        public virtual bool NotInListSet{ 
            get { 
                bool set = false; 
                if (notInList != null &&  (notInList.Count > 0) )
                    set = true; 
                return set; 
            } 
        }

        public virtual Int32? ZoneID
        {
            get { return zoneID; }
            set { this.zoneID = value; }
        }

        public virtual Int32? ManagerID
        {
            get { return managerID; }
            set { this.managerID = value; }
        }

        public virtual Int32? PlantID
        {
            get { return plantID; }
            set { this.plantID = value; }
        }

        public virtual Int32? SystemID
        {
            get { return systemID; }
            set { this.systemID = value; }
        }

        public virtual Int32? PointID
        {
            get { return pointID; }
            set { this.pointID = value; }
        }

        public virtual string Point
        {
            get { return point; }
            set { this.point = value; }
        }

        public virtual Int32? MaxResults
        {
            get
            {
                return maxResults;
            }
            set { this.maxResults = value; }
        }

        /// <summary>
        /// Returns the live list, so entries added through it change NotInListSet directly.
        /// </summary>
        public virtual IList<Int32?> NotInList
        {
            get { return notInList; }
            set { this.notInList = value; }
        }

        public virtual bool DotSearch
        {
            get { return dotSearch; }
            set { this.dotSearch = value; }
        }

        public virtual Int32? DeviceID
        {
            get { return deviceID; }
            set { this.deviceID = value; }
        }

        public virtual string SearchElementLike
        {
            get { return searchElementLike; }
            set { this.searchElementLike = value; }
        }

        public virtual bool OrderByPoint
        {
            get { return orderByPoint; }
            set { this.orderByPoint = value; }
        }
    }
}
