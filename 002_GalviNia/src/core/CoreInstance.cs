using System;
using GalviNia.account;
using GalviNia.action;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using GalviNia.service;
using Sockets.Plugin.Abstractions;

namespace GalviNia.core
{
	/// <summary>
	/// One connection served by the core. Each TCP message is answered by its core response; the
	/// registered device, the bridge towards its gateway and the activities of the session are kept
	/// here, the activities in one activity file of the device per session.
	/// </summary>
	public class CoreInstance : ClientInstance<CoreService, CoreContext, CoreInstance>
	{
		private DeviceAccount device;
		private EthernetBridge gateway;
		private bool transparent;
		private FileIO activityFile;

		public CoreInstance(int? requestID, ITcpSocketClient socket, CoreService service) : base(requestID, socket, service)
		{
		}

		public virtual DeviceAccount Device
		{
			get { return device; }
			set
			{
				device = value;
				Logger.DeviceID = value?.DeviceID;
			}
		}

		public virtual EthernetBridge Gateway
		{
			get { return gateway; }
			set { gateway = value; }
		}

		public virtual bool Transparent
		{
			get { return transparent; }
			set { transparent = value; }
		}

		/// <summary>
		/// Appends the activity to the session's activity file of the device, stamping the device
		/// id on activities that lack it. Without a registered device nothing is written.
		/// </summary>
		public virtual void pushActivity(TxtMessage activity)
		{
			Logger logger = Logger;
			if (activity == null || device == null || device.DeviceID == null)
			{
				logger.error("UNABLE TO PUSH ACTIVITY \"{0}\" DUE DEVICE UNDEFINED!", activity);
				return;
			}
			lock (this)
			{
				TxtActivity txtActivity = activity as TxtActivity;
				if (txtActivity != null && txtActivity.DeviceID == null)
				{
					txtActivity.DeviceID = device.DeviceID;
				}
				if (activityFile == null)
				{
					activityFile = FileSystem.Instance.get(FileSystem.getDeviceTxtActivity(device.DeviceID.Value, DateTime.Now, ActivityScope.CONNECTION));
				}
				TxtHeader header = new TxtHeader();
				header.Message = activity;
				if (activityFile == null || !activityFile.putln<TxtHeader, TxtMessage>(header))
				{
					logger.error("UNABLE TO STORE ACTIVITY \"{0}\" OF DEVICEID {1}!", activity, device.DeviceID);
				}
			}
		}

		/// <summary>
		/// Ends the session's activity file; the next activity opens a new one.
		/// </summary>
		public virtual void closeActivity()
		{
			lock (this)
			{
				if (activityFile != null)
				{
					FileIO.disposeAll(activityFile);
					activityFile = null;
				}
			}
		}

		public override void run()
		{
			try
			{
				doProcess();
			}
			finally
			{
				closeActivity();
				if (gateway != null)
				{
					gateway.close();
				}
			}
		}

		protected internal override IResponse getResponse(TcpMessage message)
		{
			return message.getCoreResponse(this);
		}

		protected internal override void onExitMessage(TcpHeader header, EthernetBridge io)
		{
			closeActivity();
		}
	}
}
