/*
 * Holds one installation record from a net down through zone, manager, plant, system and point,
 * with names, location, shunt readings and optional extra fields, each tagged with an IEncoder
 * Order. InstallationType reads the hierarchy IDs and reports the deepest level that is set.
 * putTextMD5 writes the descriptive fields into a "$"-delimited text whose optional groups follow
 * includeMask. removeNotIncludedFields nulls those same groups when their bits are absent, so
 * calling both with one mask makes the object and the text cover the same fields. OperationID is
 * fixed to INSTALLATION and ActivityID is always null.
 */
using TorneLor.utility;
using GalviNia.encode.annotation;
using GalviNia.message.bin;
using GalviNia.message.mask;
using System;
using GalviNia.utility;

namespace GalviNia.message.txt
{
    public class TxtInstallation : TxtMessage
    {
        /// <summary>
        /// Values for the scope field; a new instance starts at SCOPE_SYNCHRONIZATION (1) unless a
        /// caller sets it.
        /// </summary>
        public const int SCOPE_RELOAD = 0;
        public const int SCOPE_SYNCHRONIZATION = 1;
        public const int SCOPE_REQUEST = 2;
        public const int SCOPE_RELOAD_SEARCH_ELEMENTS = 3;

        /// <summary>
        /// Values returned by InstallationType, from the widest level (TYPE_NET, 0) to the
        /// narrowest (TYPE_POINT, 5).
        /// </summary>
        public const int TYPE_NET = 0;
        public const int TYPE_ZONE = 1;
        public const int TYPE_MANAGER = 2;
        public const int TYPE_PLANT = 3;
        public const int TYPE_SYSTEM = 4;
        public const int TYPE_POINT = 5;

        /// <summary>
        /// Declared first but tagged Order 9, so in the Order sequence it sits between size (8) and
        /// zone (10); putTextMD5 leaves it out of the text.
        /// </summary>
        [IEncoder(Order = 9)]
        private string checksum;

        /// <summary>
        /// The default gives a new message scope 1 rather than null.
        /// </summary>
        [IEncoder(Order = 1)]
        private int? scope = SCOPE_SYNCHRONIZATION;

        /// <summary>
        /// Hierarchy IDs; InstallationType treats a null or non-positive value as unset.
        /// </summary>
        [IEncoder(Order = 2)]
        private int? zoneID;
        [IEncoder(Order = 3)]
        private int? managerID;
        [IEncoder(Order = 4)]
        private int? plantID;
        [IEncoder(Order = 5)]
        private int? systemID;
        [IEncoder(Order = 6)]
        private int? pointID;

        /// <summary>
        /// putTextMD5 writes neither progressive nor size; hasProgressive is true only when
        /// progressive is set and above zero.
        /// </summary>
        [IEncoder(Order = 7)]
        private int? progressive;
        [IEncoder(Order = 8)]
        private int? size;

        [IEncoder(Order = 10)]
        private string zone;
        [IEncoder(Order = 11)]
        private string manager;
        [IEncoder(Order = 12)]
        private string plant;
        [IEncoder(Order = 13)]
        private string system;
        [IEncoder(Order = 14)]
        private string point;
        
        [IEncoder(Order = 15)]
        private string address;
        [IEncoder(Order = 16)]
        private string place;
        
        [IEncoder(Order = 17)]
        private int? pointTypeID;
        [IEncoder(Order = 18)]
        private int? pointKindID;
        [IEncoder(Order = 19)]
        private int? pointControlID;

        /// <summary>
        /// putTextMD5 writes the coordinates either through putTextInvariant or as a plain boxed
        /// value, depending on the invariant-format bit in includeMask.
        /// </summary>
        [IEncoder(Order = 20)]
        private Double? latitude;
        [IEncoder(Order = 21)]
        private Double? longitude;

        [IEncoder(Order = 22)]
        private int? cable;

        [IEncoder(Order = 23)]
        private int? shuntMilliVoltage;
        [IEncoder(Order = 24)]
        private int? shuntMilliAmpere;

        /// <summary>
        /// Marked Exclude, like installationID and refreshDateTime below, so it has no Order, and
        /// putTextMD5 does not write it.
        /// </summary>
        [IEncoder(Exclude = true)]
        private DateTime? updateDateTime;

        [IEncoder(Order = 25)]
        private int? deviceID;

        //For sync
        [IEncoder(Exclude = true)]
        private int? installationID;
        [IEncoder(Exclude = true)]
        private DateTime? refreshDateTime;

        /// <summary>
        /// putTextMD5 writes this only under INCLUDE_SEARCH_ELEMENTS_MASK, and
        /// removeNotIncludedFields clears it when that bit is absent.
        /// </summary>
        [IEncoder(Order = 26)]
        private string searchElements;

        /// <summary>
        /// Counts with Order 27 and 28 that putTextMD5 does not include.
        /// </summary>
        [IEncoder(Order = 27)]
        private int? nodePointCount;
        [IEncoder(Order = 28)]
        private int? netTotalPoints;

        /// <summary>
        /// The second and third shunt pairs form one optional group tied to INCLUDE_MORE_SHUNT_MASK
        /// in both putTextMD5 and removeNotIncludedFields.
        /// </summary>
        [IEncoder(Order = 29)]
        private int? shunt2MilliVoltage;
        [IEncoder(Order = 30)]
        private int? shunt2MilliAmpere;
        [IEncoder(Order = 31)]
        private int? shunt3MilliVoltage;
        [IEncoder(Order = 32)]
        private int? shunt3MilliAmpere;

        //New Classification
        [IEncoder(Order = 33)]
        private int? pointClassID;
        /// <summary>
        /// Paired with pointClassID under INCLUDE_CLASSID_MASK; it is last in the Order sequence,
        /// at 34.
        /// </summary>
        [IEncoder(Order = 34)]
        private String province;

        public TxtInstallation() : base()
        {
        }

        /// <summary>
        /// Checks the IDs from the narrowest level upward and returns the first one that is set and
        /// positive, falling back to TYPE_NET when none is. Example: zoneID 4, plantID 7 and
        /// pointID null give TYPE_PLANT (3), because plantID is tested before managerID and zoneID.
        /// </summary>
        virtual public int InstallationType {
            get {
                int retValue = TYPE_NET;
                // A null ID fails this test, and so do 0 and negative values, so none of them
                // counts as a level.
                if (pointID != null && pointID > 0)
                {
                    retValue = TYPE_POINT;
                }
                else if (systemID != null && systemID > 0)
                {
                    retValue = TYPE_SYSTEM;
                }
                else if (plantID != null && plantID > 0)
                {
                    retValue = TYPE_PLANT;
                }
                else if (managerID != null && managerID > 0)
                {
                    retValue = TYPE_MANAGER;
                }
                else if (zoneID != null && zoneID > 0)
                {
                    retValue = TYPE_ZONE;
                }
                return retValue;
            }
        }

        /// <summary>
        /// Write-only: it keeps the result of MathUtility.parseDouble, not the string, and the
        /// value is read back through Latitude.
        /// </summary>
        virtual public string LatitudeAsString
        {
            set { latitude = MathUtility.parseDouble(value); }
        }

        virtual public string LongitudeAsString
        {
            set { longitude = MathUtility.parseDouble(value); }
        }

        public override int? OperationID
        {
            get { return INSTALLATION; }
        }

        /// <summary>
        /// The getter always yields null and the setter discards its value, so an installation
        /// message never carries an activity.
        /// </summary>
        public override int? ActivityID
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Plain accessor; setting null here replaces the SCOPE_SYNCHRONIZATION default.
        /// </summary>
        virtual public int? Scope
        {
            get { return this.scope; }
            set { scope = value; }
        }

        virtual public int? ZoneID
        {
            get { return this.zoneID; }
            set { zoneID = value; }
        }

        virtual public int? ManagerID
        {
            get { return this.managerID; }
            set { managerID = value; }
        }

        virtual public int? PlantID
        {
            get { return this.plantID; }
            set { plantID = value; }
        }

        virtual public int? SystemID
        {
            get { return this.systemID; }
            set { systemID = value; }
        }

        virtual public int? PointID
        {
            get { return this.pointID; }
            set { pointID = value; }
        }

        virtual public int? Progressive
        {
            get { return this.progressive; }
            set { progressive = value; }
        }

        virtual public int? Size
        {
            get { return this.size; }
            set { size = value; }
        }

        virtual public string Checksum
        {
            get { return this.checksum; }
            set { checksum = value; }
        }

        virtual public string Zone
        {
            get { return this.zone; }
            set { zone = value; }
        }

        virtual public string Manager
        {
            get { return this.manager; }
            set { manager = value; }
        }

        virtual public string Plant
        {
            get { return this.plant; }
            set { plant = value; }
        }

        virtual public string System
        {
            get { return this.system; }
            set { system = value; }
        }

        virtual public string Point
        {
            get { return this.point; }
            set { point = value; }
        }

        virtual public string Address
        {
            get { return this.address; }
            set { address = value; }
        }

        virtual public string Place
        {
            get { return this.place; }
            set { place = value; }
        }

        virtual public int? PointTypeID
        {
            get { return this.pointTypeID; }
            set { pointTypeID = value; }
        }

        virtual public int? PointKindID
        {
            get { return this.pointKindID; }
            set { pointKindID = value; }
        }

        virtual public int? PointControlID
        {
            get { return this.pointControlID; }
            set { pointControlID = value; }
        }

        virtual public Double? Latitude
        {
            get { return this.latitude; }
            set { latitude = value; }
        }

        virtual public Double? Longitude
        {
            get { return this.longitude; }
            set { longitude = value; }
        }

        virtual public int? DeviceID
        {
            get { return this.deviceID; }
            set { deviceID = value; }
        }

        virtual public int? Cable
        {
            get { return this.cable; }
            set { cable = value; }
        }
        
        virtual public DateTime? UpdateDateTime
        {
            get { return this.updateDateTime; }
            set { updateDateTime = value; }
        }
        
        virtual public int? InstallationID
        {
            get { return this.installationID; }
            set { installationID = value; }
        }

        virtual public DateTime? RefreshDateTime
        {
            get { return this.refreshDateTime; }
            set { refreshDateTime = value; }
        }

        virtual public int? ShuntMilliVoltage
        {
            get { return this.shuntMilliVoltage; }
            set { shuntMilliVoltage = value; }
        }

        virtual public int? ShuntMilliAmpere
        {
            get { return this.shuntMilliAmpere; }
            set { shuntMilliAmpere = value; }
        }

        virtual public string SearchElements
        {
            get { return this.searchElements; }
            set { searchElements = value; }
        }

        virtual public int? NodePointCount
        {
            get { return nodePointCount; }
            set { nodePointCount = value; }
        }

        virtual public int? NetTotalPoints
        {
            get { return netTotalPoints; }
            set { netTotalPoints = value; }
        }

        virtual public int? Shunt2MilliVoltage
        {
            get { return shunt2MilliVoltage; }
            set { shunt2MilliVoltage = value; }
        }

        virtual public int? Shunt2MilliAmpere
        {
            get { return shunt2MilliAmpere; }
            set { shunt2MilliAmpere = value; }
        }

        virtual public int? Shunt3MilliVoltage
        {
            get { return shunt3MilliVoltage; }
            set { shunt3MilliVoltage = value; }
        }

        virtual public int? Shunt3MilliAmpere
        {
            get { return shunt3MilliAmpere; }
            set { shunt3MilliAmpere = value; }
        }

        virtual public int? PointClassID
        {
            get { return pointClassID; }
            set { pointClassID = value; }
        }

        virtual public string Province
        {
            get { return this.province; }
            set { province = value; }
        }

        /// <summary>
        /// A checksum of only whitespace counts as absent, because the text is trimmed before its
        /// length is checked.
        /// </summary>
        virtual public bool hasChecksum()
        {
            return checksum != null && checksum.Trim().Length > 0;
        }

        virtual public bool hasProgressive()
        {
            // Lifted comparison on int?: a null progressive gives false, and so does zero.
            return progressive > 0;
        }

        /// <summary>
        /// Appends a fixed sequence of fields, each wrapped as "$value$", so a null field still
        /// takes "$$" and later fields keep their positions. Example: with zoneID 4 and every other
        /// field null, the text begins "$4$$$", which is zoneID followed by the empty managerID.
        /// Scope, progressive, size, checksum, the two date fields, installationID and the two
        /// point counts are never written. Reordering any call changes the resulting text.
        /// </summary>
        virtual public void putTextMD5(AStringBuilder buffer, int includeMask)
        {
            putText(buffer, zoneID);
            putText(buffer, managerID);
            putText(buffer, plantID);
            putText(buffer, systemID);
            putText(buffer, pointID);

            putText(buffer, zone);
            putText(buffer, manager);
            putText(buffer, plant);
            putText(buffer, system);
            putText(buffer, point);

            putText(buffer, address);
            putText(buffer, place);

            putText(buffer, pointTypeID);
            putText(buffer, pointKindID);
            putText(buffer, pointControlID);

            // Both branches write latitude and then longitude. Only the formatting differs:
            // putTextInvariant converts through MathUtility.formatFixInvariant first, while the
            // other branch passes the boxed double straight to Append.
            if (BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_INVARIANT_FORMAT_MASK, includeMask))
            {
                putTextInvariant(buffer, latitude);
                putTextInvariant(buffer, longitude);
            }
            else
            {
                putText(buffer, latitude);
                putText(buffer, longitude);
            }

            putText(buffer, cable);

            putText(buffer, shuntMilliVoltage);
            putText(buffer, shuntMilliAmpere);
            putText(buffer, deviceID);

            // The optional groups follow the fixed part in this order: search elements, extra
            // shunts, then classification. Each is written only when areBitsSet reports its bits
            // set in includeMask.
            if (BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_SEARCH_ELEMENTS_MASK, includeMask))
            {
                putText(buffer, searchElements);
            }

            if (BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_MORE_SHUNT_MASK, includeMask))
            {
                putText(buffer, shunt2MilliVoltage);
                putText(buffer, shunt2MilliAmpere);
                putText(buffer, shunt3MilliVoltage);
                putText(buffer, shunt3MilliAmpere);
            }

            if (BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_CLASSID_MASK, includeMask))
            {
                //New Classification
                putText(buffer, pointClassID);
                putText(buffer, province);
            }
        }

        /// <summary>
        /// Both delimiters are appended whatever the value, so null produces "$$", just as an empty
        /// string does.
        /// </summary>
        private void putText(AStringBuilder buffer, Object value)
        {
            buffer.Append("$");
            if (value != null)
            {
                buffer.Append(value);
            }
            buffer.Append("$");
        }

        /// <summary>
        /// Turns the value into text before putText, so the output no longer depends on how Append
        /// formats a double.
        /// </summary>
        private void putTextInvariant(AStringBuilder buffer, double? value)
        {
            String valueAsString = MathUtility.formatFixInvariant(value);
            putText(buffer, valueAsString);
        }

        /// <summary>
        /// Mirrors the optional groups of putTextMD5: each group whose bits are not set in
        /// includeMask is set to null through its properties. Latitude and longitude are left
        /// alone, because the invariant bit only changes how they are formatted.
        /// </summary>
        public virtual void removeNotIncludedFields(int includeMask)
        {
            //SearchElements
            if (!BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_SEARCH_ELEMENTS_MASK, includeMask))
            {
                this.SearchElements = null;
            }

            //Shunt2 3
            if (!BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_MORE_SHUNT_MASK, includeMask))
            {
                this.Shunt2MilliAmpere = null;
                this.Shunt2MilliVoltage = null;
                this.Shunt3MilliAmpere = null;
                this.Shunt3MilliVoltage = null;
            }

            //NewClassification
            if (!BitMaskUtility.areBitsSet(ITxtInstallationMask.INCLUDE_CLASSID_MASK, includeMask))
            {
                this.PointClassID = null;
                this.Province = null;
            }
        }

        /// <summary>
        /// Same lifted comparison as hasProgressive: a null or non-positive installationID gives
        /// false.
        /// </summary>
        public virtual bool hasInstallationID()
        {
            return installationID > 0;
        }
    }
}
