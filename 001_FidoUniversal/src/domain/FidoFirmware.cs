/*
 * Describes a firmware image or a device's running firmware by version and by four hardware
 * fields, and decides whether a firmware file fits a device. pushBinBirth fills an instance from a
 * device's BinBirth message. isCompatibile is called on the file's instance with the device's
 * instance and checks each hardware field in turn, while isMajorVersion and isSameVersion compare
 * versions alone. CompatibilityHash turns the four hardware fields into one digest string, so
 * firmwares with equal fields share a key. FilePath travels with the instance but is left out of
 * initialize, of the compatibility check and of the hash.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TorneLor.util;
using GalviNia;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using TorneLor.utility;

namespace FidoUniversal.domain
{
    /// <summary>
    /// Summary description for FidoFirmware.
    /// </summary>
    public class FidoFirmware
    {
        private int? version;

        /// <summary>
        /// deviceClass must match outright in isCompatibile, while boardRevision, deviceClassMask
        /// and deviceCustomization are matched leniently through areCompatibleValues.
        /// </summary>
        private int? deviceClass;
        private int? boardRevision;

        private int? deviceClassMask;
        private int? deviceCustomization;

        // extended property unique for the mobile implementation
        private string filePath;

        public FidoFirmware()
        {
        }

        /// <summary>
        /// Resets the version and the four hardware fields to null; filePath keeps its value.
        /// </summary>
        public virtual void initialize()
        {
            this.version = null;

            this.deviceClass = null;
            this.boardRevision = null;

            this.deviceClassMask = null;
            this.deviceCustomization = null;
        }

        public virtual int? Version
        {
            get { return version; }
            set { version = value; }
        }

        public virtual int? DeviceClass
        {
            get { return this.deviceClass; }
            set { this.deviceClass = value; }
        }
        public virtual int? BoardRevision
        {
            get { return this.boardRevision; }
            set { this.boardRevision = value; }
        }

        public virtual int? DeviceClassMask
        {
            get { return this.deviceClassMask; }
            set { this.deviceClassMask = value; }
        }
        public virtual int? DeviceCustomization
        {
            get { return this.deviceCustomization; }
            set { this.deviceCustomization = value; }
        }


        public virtual string FilePath
        {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        /// <summary>
        /// A null message leaves every field unchanged. Otherwise all five fields are overwritten,
        /// and a missing device class then becomes 1, so an instance filled here never has a null
        /// class.
        /// </summary>
        public virtual void pushBinBirth(BinBirth birth)
        {
            if (birth == null)
                return;

            this.version = birth.FirmwareVersion;

            this.boardRevision = birth.BoardRevision;

            this.deviceClass = birth.DeviceClass;

            this.deviceClassMask = birth.DeviceClassMask;

            this.deviceCustomization = birth.DeviceCustomization;

            if (this.deviceClass == null)
                this.deviceClass = 1;
        }


        /// <summary>
        /// A null on either side counts as compatible. With allCompatibilityZero, a file value of 0
        /// matches anything; otherwise the values must be equal by CompareUtility.areEquals. For
        /// board revision: file 0 and device 5 give true, file 3 and device 5 give false, file 3
        /// and device null give true.
        /// </summary>
        private bool areCompatibleValues(int? fileValue, int? deviceValue, bool allCompatibilityZero)
        {
            bool isCompatible = true;

            if (deviceValue != null && fileValue != null)
            {
                if (allCompatibilityZero
                    && fileValue == 0)
                {
                    // a zero file value is compatible with any device value
                }
                else
                {
                    // compatible if equals..
                    isCompatible = CompareUtility.areEquals(fileValue, deviceValue);
                }
            }

            return isCompatible;
        }

        /// <summary>
        /// this is the file side and device is the device side; the order matters because only the
        /// file value can act as the zero wildcard. Masks are compared after
        /// IDeviceClassMask.removeNotCompatibilityBit has stripped bits from each side, and
        /// customization needs equality unless one side is null.
        /// </summary>
        public virtual bool isCompatibile(FidoFirmware device)
        {
            if (device == null)
                return false;

            return CompareUtility.areEquals(this.deviceClass, device.DeviceClass)
                && this.areCompatibleValues(this.boardRevision, device.BoardRevision, true)
                && this.areCompatibleValues(IDeviceClassMask.removeNotCompatibilityBit(this.deviceClass, this.deviceClassMask),
                    IDeviceClassMask.removeNotCompatibilityBit(device.DeviceClass, device.DeviceClassMask), false)
                && this.areCompatibleValues(this.deviceCustomization, device.DeviceCustomization, false);
        }
        /// <summary>
        /// Joins the four hardware fields with a separator and digests the text. A null field
        /// appends nothing, so class 1, revision 2, no mask and customization 0 give
        /// 1__!!__2__!!____!!__0 before digesting, which differs from the text for a mask of 0.
        /// </summary>
        public virtual string CompatibilityHash
        {
            get
            {
                StringBuilder buffer = new StringBuilder();
                buffer.Append(this.deviceClass)
                    .Append("__!!__")
                    .Append(this.boardRevision)
                    .Append("__!!__")
                    .Append(this.deviceClassMask)
                    .Append("__!!__")
                    .Append(this.deviceCustomization);

                return DigestorMD5.digestMD5(buffer.ToString());
            }
        }

        /// <summary>
        /// True when this version is at least the other, so equal versions count. A missing compare
        /// or compare version gives true; otherwise a missing own version gives false. Example: 7
        /// against 5 or 5 against 5 gives true, 4 against 5 gives false.
        /// </summary>
        public virtual bool isMajorVersion(FidoFirmware compare)
        {
            if (compare == null || compare.Version == null)
                return true;

            if (this.version == null)
                return false;

            return (int)this.version >= (int)compare.Version;
        }

        public virtual bool isSameVersion(FidoFirmware compare)
        {
            if (compare == null)
                return false;

            return CompareUtility.areEquals(this.version, compare.Version);
        }

        /// <summary>
        /// Copies all six fields, FilePath included, into a new instance through the property
        /// setters.
        /// </summary>
        public FidoFirmware clone()
        {
            return new FidoFirmware()
            {
                BoardRevision = boardRevision,
                DeviceClass = deviceClass,
                DeviceClassMask = deviceClassMask,
                DeviceCustomization = deviceCustomization,
                FilePath = filePath,
                Version = version
            };
        }

        /// <summary>
        /// True only when the version is set and is contained in the given set.
        /// </summary>
        public virtual bool hasHistoryDownload(HashSet<int?> firmwares)
        {
            return version != null
                && firmwares.Contains(version);
        }
    }
}
