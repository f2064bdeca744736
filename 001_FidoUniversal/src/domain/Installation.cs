/*
 * Maps an installation point to tblInstallation and converts it to and from TxtInstallation field
 * by field. Populate copies the text form's fields onto this object, and ToTxtInstallation builds
 * a new TxtInstallation from the same fields. InstallationID and ListInstallationRanges are
 * carried by neither conversion. As an ISecurityTreeItem the installation is keyed by PointID and
 * is a root with no parent.
 */
using GalviNia.message.txt;
using SQLite;
using System;
using System.Collections.Generic;
using FidoUniversal.webprotection.domain;

namespace FidoUniversal.domain
{
    [Table("tblInstallation")]
    public class Installation : ISecurityTreeItem
    {
        [AutoIncrement, PrimaryKey]
        public int? InstallationID { get; set; }

        public int? ZoneID { get; set; }

        [MaxLength(100)]
        public string ZoneName { get; set; }

        public int? ManagerID { get; set; }

        [MaxLength(128)]
        public string ManagerName { get; set; }

        public int? PlantID { get; set; }

        [MaxLength(100)]
        public string PlantName { get; set; }

        public int? SystemID { get; set; }

        [MaxLength(50)]
        public string SystemName { get; set; }

        public int? PointID { get; set; }

        [MaxLength(50)]
        public string PointName { get; set; }

        [MaxLength(100)]
        public string Address { get; set; }

        [MaxLength(50)]
        public string Place { get; set; }

        public int? PointTypeID { get; set; }

        public int? PointKindID { get; set; }

        public int? PointControlID { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public int? Cable { get; set; }

        public int? ShuntMilliVoltage { get; set; }

        public int? ShuntMilliAmpere { get; set; }

        public int? DeviceID { get; set; }

        public DateTime UpdateDateTime { get; set; }

        public DateTime RefreshDateTime { get; set; }

        [MaxLength(50)]
        public string SearchElements { get; set; }

        public int? Shunt2MilliVoltage { get; set; }

        /// <summary>
        /// mA fondo scala dello shunt2 (sample)
        /// </summary>
        public int? Shunt2MilliAmpere { get; set; }

        /// <summary>
        /// mV fondo scala dello shunt3 (PBT)
        /// </summary>
        public int? Shunt3MilliVoltage { get; set; }

        /// <summary>
        /// mA fondo scala dello shunt3 (PBT)
        /// </summary>
        public int? Shunt3MilliAmpere { get; set; }

        public int? PointClassID { get; set; }

        [MaxLength(50)]
        public string Province { get; set; }

        /// <summary>
        /// Ignored by SQLite and by both conversions below, so its contents are neither saved with
        /// this row nor copied to or from TxtInstallation.
        /// </summary>
        [Ignore]
        public List<InstallationRange> ListInstallationRanges { get; set; }

        /// <summary>
        /// Overwrites every mapped field, including with nulls coming from txt. It leaves
        /// InstallationID untouched, so an existing row keeps its key.
        /// </summary>
        public void Populate(TxtInstallation txt)
        {
            ZoneID = txt.ZoneID;
            ZoneName = txt.Zone;
            ManagerID = txt.ManagerID;
            ManagerName = txt.Manager;
            PlantID = txt.PlantID;
            PlantName = txt.Plant;
            SystemID = txt.SystemID;
            SystemName = txt.System;
            PointID = txt.PointID;
            PointName = txt.Point;
            Address = txt.Address;
            Place = txt.Place;
            PointTypeID = txt.PointTypeID;
            PointKindID = txt.PointKindID;
            PointControlID = txt.PointControlID;
            Latitude = txt.Latitude;
            Longitude = txt.Longitude;
            Cable = txt.Cable;
            ShuntMilliVoltage = txt.ShuntMilliVoltage;
            ShuntMilliAmpere = txt.ShuntMilliAmpere;
            DeviceID = txt.DeviceID;
            // These columns are not nullable, so missing times become new DateTime(), which equals
            // DateTime.MinValue.
            UpdateDateTime = txt.UpdateDateTime ?? new DateTime();
            RefreshDateTime = txt.RefreshDateTime ?? new DateTime();
            SearchElements = txt.SearchElements;
            Shunt2MilliVoltage = txt.Shunt2MilliVoltage;
            Shunt2MilliAmpere = txt.Shunt2MilliAmpere;
            Shunt3MilliVoltage = txt.Shunt3MilliVoltage;
            Shunt3MilliAmpere = txt.Shunt3MilliAmpere;
            PointClassID = txt.PointClassID;
            Province = txt.Province;
        }

        /// <summary>
        /// Names differ between the forms: ZoneName goes to Zone, ManagerName to Manager, PlantName
        /// to Plant, SystemName to System and PointName to Point. The two times go out as stored,
        /// so a MinValue default set by Populate comes back as MinValue, not null.
        /// </summary>
        public TxtInstallation ToTxtInstallation()
        {
            return new TxtInstallation()
            {
                ZoneID = ZoneID,
                Zone = ZoneName,
                ManagerID = ManagerID,
                Manager = ManagerName,
                PlantID = PlantID,
                Plant = PlantName,
                SystemID = SystemID,
                System = SystemName,
                PointID = PointID,
                Point = PointName,
                Address = Address,
                Place = Place,
                PointTypeID = PointTypeID,
                PointKindID = PointKindID,
                PointControlID = PointControlID,
                Latitude = Latitude,
                Longitude = Longitude,
                Cable = Cable,
                ShuntMilliVoltage = ShuntMilliVoltage,
                ShuntMilliAmpere = ShuntMilliAmpere,
                DeviceID = DeviceID,
                UpdateDateTime = UpdateDateTime,
                RefreshDateTime = RefreshDateTime,
                SearchElements = SearchElements,
                Shunt2MilliVoltage = Shunt2MilliVoltage,
                Shunt2MilliAmpere = Shunt2MilliAmpere,
                Shunt3MilliVoltage = Shunt3MilliVoltage,
                Shunt3MilliAmpere = Shunt3MilliAmpere,
                PointClassID = PointClassID,
                Province = Province
            };
        }

        #region ISecurityTreeItem implementation
        /// <summary>
        /// PointID, not InstallationID, identifies the item in the security tree, so a null PointID
        /// gives a null key.
        /// </summary>
        [Ignore]
        public int? SecurityTreeItemKey
        {
            get { return PointID; }
        }

        [Ignore]
        public int SecurityTreeItemTypeID
        {
            get { return (int)SecurityTreeItemType.Installation; }
        }

        /// <summary>
        /// The parent key, parent type Undefined and hasSecurityTreeParent returning false together
        /// describe the installation as a root.
        /// </summary>
        [Ignore]
        public int? SecurityTreeParentKey
        {
            get { return null; }
        }

        [Ignore]
        public int SecurityTreeParentTypeID
        {
            get { return (int)SecurityTreeItemType.Undefined; }
        }

        public bool hasSecurityTreeParent()
        {
            return false;
        }

        #endregion
    }
}
