/*
 * Bundles one power-supply message: a domain and power supply ID, an optional management block and
 * an optional device message, each preceded by a mask field, a counted list of monitor states, and
 * a status value. The IEncoder attributes pair these fields. MaskOf and Mask link each mask to its
 * block, and SizeOf and Loop link stateSize to listMonitorState; each companion field sits one
 * Order ahead of the field it describes.
 */
using System;
using System.Collections.Generic;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using TorneLor.utility;
using GalviNia.message.bin;

namespace GalviNia.message.txt
{
    public class TxtRectifitor : TxtMessage
    {
        [IEncoder(Order = 1)]
        private string domain;

        [IEncoder(Order = 2)]
        private int? powerSupplyID;

        /// <summary>
        /// The setters change the mask and the block independently, so nothing keeps ManagementMask
        /// in step with Management.
        /// </summary>
        [IEncoder(Order = 3, MaskOf = "management")]
        private int? managementMask;

        [IEncoder(Order = 4)]
        [IClassEncoder(Mask = "managementMask")]
        private TxtPowerSupplyManagement management;

        /// <summary>
        /// SizeOf names this field as the size of listMonitorState, and Loop uses it as the list's
        /// count; assigning ListMonitorState leaves it unchanged.
        /// </summary>
        [IEncoder(Order = 5, SizeOf = "listMonitorState")]
        private int? stateSize;

        [IEncoder(Order = 6)]
        [ICollectionEncoder(Value = typeof(TxtDeviceMonitorState), Loop = "stateSize")]
        private List<TxtDeviceMonitorState> listMonitorState;

        /// <summary>
        /// A plain nullable status with no mask or size companion.
        /// </summary>
        [IEncoder(Order = 7)]
        private int? rectifitorStatus;

        [IEncoder(Order = 8, MaskOf = ("deviceMessage"))]
        private int? deviceMessageMask;

        /// <summary>
        /// A BinHeader carried inside this txt message, guarded by deviceMessageMask in the same
        /// way management is guarded by its mask.
        /// </summary>
        [IEncoder(Order = 9)]
        [IClassEncoder(Mask = "deviceMessageMask")]
        private BinHeader deviceMessage;

        public override int? OperationID
        {
            get { return RECTIFITOR; }
        }

        /// <summary>
        /// Always null; the setter discards its value.
        /// </summary>
        public override int? ActivityID
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        virtual public String Domain
        {
            get { return this.domain; }
            set { this.domain = value; }
        }

        virtual public int? PowerSupplyID
        {
            get { return this.powerSupplyID; }
            set { this.powerSupplyID = value; }
        }

        virtual public List<TxtDeviceMonitorState> ListMonitorState
        {
            get { return listMonitorState; }
            set { this.listMonitorState = value; }
        }

        virtual public TxtPowerSupplyManagement Management
        {
            get { return management; }
            set { this.management = value; }
        }

        virtual public int? ManagementMask
        {
            get { return this.managementMask; }
            set { this.managementMask = value; }
        }

        virtual public int? StateSize
        {
            get { return stateSize; }
            set { this.stateSize = value; }
        }

        virtual public int? RectifitorStatus
        {
            get { return rectifitorStatus; }
            set { this.rectifitorStatus = value; }
        }

        virtual public BinHeader DeviceMessage
        {
            get { return this.deviceMessage; }
            set { this.deviceMessage = value; }
        }

        virtual public int? DeviceMessageMask
        {
            get { return deviceMessageMask; }
            set { this.deviceMessageMask = value; }
        }

    }
}
