/*
 * Describes one process-control message. The scope selects listing, starting, stopping, restarting
 * all or listing info, and the other fields name a process with its state, type, schedule and log
 * file, each tagged with an IEncoder Order from 1 to 10. OperationID is fixed to PROCESS,
 * ActivityID is always null, and ProcessTypeService derives a flag from processType.
 */
using GalviNia.encode.annotation;
using GalviNia.message.bin;
using System;
using TorneLor.utility;
using GalviNia.message.common;

namespace GalviNia.message.txt
{
    public class TxtProcess : TxtMessage
    {
        /// <summary>
        /// Values for scope; unlike in TxtInstallation, the scope field here has no default and
        /// starts null.
        /// </summary>
        public const int SCOPE_LIST_PROCESS = 0;

        public const int SCOPE_START_PROCESS = 1;

        public const int SCOPE_STOP_PROCESS = 2;

        public const int SCOPE_RESTART_ALL = 3;

        public const int SCOPE_LIST_INFO = 4;

        /// <summary>
        /// Values for processType; the class itself reads only TYPE_SERVICE, in ProcessTypeService.
        /// </summary>
        public const int TYPE_SERVICE = 0;

        public const int TYPE_PROCESS = 1;

        public const int TYPE_DUMMY = 2;

        [IEncoder(Order = 1)]
        private int? scope;

        [IEncoder(Order = 2)]
        private string identifier;

        [IEncoder(Order = 3)]
        private string name;

        [IEncoder(Order = 4)]
        private int? processState;

        [IEncoder(Order = 5)]
        private int? processType;

        /// <summary>
        /// As in TxtInstallation, progressive and size are plain nullable counters, and this class
        /// applies no checks to them.
        /// </summary>
        [IEncoder(Order = 6)]
        private int? progressive;

        [IEncoder(Order = 7)]
        private int? size;

        [IEncoder(Order = 8)]
        private DateTime? nextStart;

        [IEncoder(Order = 9)]
        private int? frequency;

        [IEncoder(Order = 10)]
        private string logFilename;

        /// <summary>
        /// The getter always returns null and the setter ignores its value, so this message never
        /// carries an activity.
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

        public override int? OperationID
        {
            get { return PROCESS; }
        }

        virtual public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        virtual public string Name
        {
            get { return name; }
            set { name = value; }
        }

        virtual public int? ProcessState
        {
            get { return processState; }
            set { processState = value; }
        }

        virtual public int? Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        virtual public int? Progressive
        {
            get { return progressive; }
            set { progressive = value; }
        }

        virtual public int? Size
        {
            get { return size; }
            set { size = value; }
        }

        virtual public int? ProcessType
        {
            get { return processType; }
            set { processType = value; }
        }

        /// <summary>
        /// Lifted equality on int?: a null processType is unequal to TYPE_SERVICE (0), so an unset
        /// type reports false rather than service.
        /// </summary>
        virtual public bool ProcessTypeService
        {
            get { return processType == TYPE_SERVICE; }
        }

        virtual public int? Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        virtual public DateTime? NextStart
        {
            get { return nextStart; }
            set { nextStart = value; }
        }

        virtual public string LogFilename
        {
            get { return logFilename; }
            set { logFilename = value; }
        }
    }
}
