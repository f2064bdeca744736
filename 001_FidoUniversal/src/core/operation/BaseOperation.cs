/*
 * Provides the common base that every operation extends. A subclass implements execute, which
 * returns whether it succeeded, and records failures in operationError using the codes below;
 * operationError starts at ERROR_UNKOWN. The CoreContext given to the constructor supplies the
 * database manager, the current device and the logger. A BaseListener is installed at
 * construction, and callers may replace it before running the operation.
 */
using System;
using GalviNia.logger;
using FidoUniversal.core;
using FidoUniversal.core.operation.listener;
using FidoUniversal.domain;
using FidoUniversal.db;
using FidoUniversal.core.device;

namespace FidoUniversal.core.operation
{
	public abstract class BaseOperation
	{
		public const int ERROR_UNKOWN = 0;
		public const int ERROR_EXCEPTION = 1;
		public const int ERROR_NETWORK = 2;
		public const int ERROR_DATABASE = 3;
		public const int ERROR_ODATA = 4;
		public const int ERROR_SYNCHRONIZATION = 5;
		public const int ERROR_INVALID_SERIAL = 6;
		public const int ERROR_MISSING_PARAMETERS = 7;
		public const int ERROR_RESOURCE_UNAVAILABLE = 8;
		public const int ERROR_UNAUTHORIZED = 9;
		public const int ERROR_DEVICE_DISCONNECTED = 10;
		public const int ERROR_MISSING_PERMISSION = 11;

		protected CoreContext context; 
		protected internal String operationErrorText;

		public int operationError {get; set;} 

		public IOperationListener listener {get; set;}

		public BaseOperation (CoreContext context)
		{
			this.context = context;
			operationError = ERROR_UNKOWN;
			this.listener = new BaseListener(this.context);
		}
		public abstract Boolean execute();


		protected internal DomainDatabaseManager DomainDS {
			get{return context.domainDatabaseManager;}
		}

		/// <summary>
		/// The getter reads the device manager on every access, so an operation sees whichever
		/// device is current at that moment, not the one current at construction.
		/// </summary>
		protected internal DeviceCommunication CurrentDevice {
			get{ return context.deviceManager.currentDevice; }
		}

		protected internal GalviNia.logger.Logger Logger {
			get{ return context.Logger; }
		}


	}
}
