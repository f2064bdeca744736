using TorneLor.utility;
using GalviNia.message.mask;
using GalviNia.utility;
using FidoUniversal.domain;
using FidoUniversal.domain.pressure;
using SQLite;
using System.Linq;

namespace FidoUniversal.domain
{
    /// <summary>
    /// Installation details captured for one review session.
    /// </summary>
    [Table("tblReviewInstallation")]
    public class ReviewInstallation
    {
        [PrimaryKey, AutoIncrement]
        public int? ReviewInstallationID { get; set; }
        [NotNull]
        public int? ReviewActionID { get; set; }
        /// <summary>
        /// Information from Domain object
        /// </summary>
        public int? PointID { get; set; }
        public string PointName { get; set; }
        /// <summary>
        /// In the contdicted case of not converting older version data base (version 2) : this is the installation information related
        /// to measure point selected. Obviously when we add a measure from EXPANDER.
        /// </summary>
        [NotNull]
        public int? InstallationID { get; set; }
        public int? Cable { get; set; }
        public int? ShuntMilliVoltage { get; set; }
        public int? ShuntMilliAmpere { get; set; }
        /// <summary>
        /// The change device identifier if exchange
        /// </summary>
        public int? ChangeDeviceID { get; set; }
        /// <summary>
        /// The device identifier
        /// </summary>
        public int? DeviceID { get; set; }
        /// <summary>
        /// Location latitude
        /// </summary>
        public double? Latitude { get; set; }
        /// <summary>
        /// Location longitude
        /// </summary>
        public double? Longitude { get; set; }
        /// <summary>
        /// Locationt address
        /// </summary>
        [MaxLength(100)]
        public string Address { get; set; }
        /// <summary>
        /// Location city
        /// </summary>
        [MaxLength(50)]
        public string Place { get; set; }
        /// <summary>
        /// Optional : second measure point identifier
        /// </summary>
        public int? SecondPointID { get; set; }
        [MaxLength(50)]
        public string SecondPointName { get; set; }
        /// <summary>
        /// Optional : third measure point identifier
        /// </summary>
        public int? ThirdPointID { get; set; }
        [MaxLength(50)]
        public string ThirdPointName { get; set; }
        /// <summary>
        /// Optional : fourth measure point identifier
        /// </summary>
        public int? FourthPointID { get; set; }
        [MaxLength(50)]
        public string FourthPointName { get; set; }
        /// <summary>
        /// Attached to second measure point identifier
        /// </summary>
        public int? Shunt2MilliVoltage { get; set; }
        /// <summary>
        /// Attached to second measure point identifier
        /// </summary>
        public int? Shunt2MilliAmpere { get; set; }
        /// <summary>
        /// Attached to third measure point identifier
        /// </summary>
        public int? Shunt3MilliVoltage { get; set; }
        /// <summary>
        /// Attached to third measure point identifier
        /// </summary>
        public int? Shunt3MilliAmpere { get; set; }
        public double? MeasureOffset { get; set; }
        
        public ReviewInstallation()
        {
            // Set to 0 so the NotNull column has a value before PopulateInstallation runs.
            InstallationID = 0;
        }
        /// <summary>
        /// Throws when installation is null; the second to fourth points, the extra shunts and the
        /// offset are not copied.
        /// </summary>
        public void PopulateInstallation(Installation installation)
        {
            PointID = installation.PointID;
            PointName = installation.PointName;
            InstallationID = installation.InstallationID;
            Cable = installation.Cable;
            ShuntMilliVoltage = installation.ShuntMilliVoltage;
            ShuntMilliAmpere = installation.ShuntMilliAmpere;
            Latitude = installation.Latitude;
            Longitude = installation.Longitude;
            Address = installation.Address;
            Place = installation.Place;
        }
    }
}
