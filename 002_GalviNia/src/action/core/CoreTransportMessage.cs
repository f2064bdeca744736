/*
 * Handles an incoming transport message by storing its text in the inbox file and replying with a
 * generic message. Requests without a DeviceID are refused with a null reply. In transparent mode
 * the handler sets ReplyClosing and also returns null. Otherwise the inbox FileIO is locked,
 * deleted and written with the header's text, then unlocked and disposed. A lock failure ends the
 * handling early and disposes the FileIO.
 */
using System;
using TorneLor.io;
using TorneLor.utility;
using GalviNia.account;
using GalviNia.core;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.message.tcp;
using PCLStorage;
using FileSystem = GalviNia.io.FileSystem;

namespace GalviNia.action.core
{
	public class CoreTransportMessage : CoreApplicationResponse<TcpTransportMessage>
	{
		public CoreTransportMessage(CoreInstance instance, TcpHeader header) : base(instance, header, true)
		{
		}

		protected internal override Type MessageClass
		{
			get
			{
				return typeof(TcpTransportMessage);
			}
		}

		protected internal override TcpMessage getResponse(TcpTransportMessage input, EthernetBridge application, EthernetBridge gateway, DeviceAccount device, Logger logger)
		{
			if (!((TcpHeader)input.Message).DeviceID.HasValue)
			{
				logger.error("STORE MESSAGE FORCEFULLY STOPPED DUE MESSAGE DEVICEID UNKNOW!");
				return null;
			}
			if (Instance.Transparent)
			{
				ReplyClosing = true;
				logger.error("TRASPARENT MODE ACTIVE, PUTTING REQUEST \"" + input + "\" ON GATEWAY, " + "IT'S BETTER USE BINMESSAGES IN THIS MODE!", input);
				return null;
			}
			IFile iFile = null;
			AFile path = FileSystem.Inbox;
			AFile fullname = FileSystem.getFullname(path, iFile);
			FileIO fileIO = FileSystem.Instance.get(fullname);
			if (fileIO == null)
			{
				logger.error("STORE MESSAGE FORCEFULLY STOPPED DUE UNABLE TO GETTING \"" + fullname + "\" FILE-IO", fullname);
				return null;
			}
			// The FileIO is disposed before returning here, so a failed lock does not keep it
			// open.
			if (!fileIO.@lock(this))
			{
				logger.error("STORE MESSAGE FORCEFULLY STOPPED DUE UNABLE TO LOCK \"" + fullname + "\" FILE-IO", fullname);
				fileIO.dispose();
				return null;
			}
			fileIO.delete();
			getMessage(typeof(CoreTransportMessage));
			string text = Header.MessageAsText;
			// A write failure is only logged. Unlocking, disposing and the generic reply still
			// follow.
			if (fileIO.putln(text))
			{
				logger.debug("TEXT CORRECTLY WRITTEN IN \"" + fileIO + "\" FILE", fileIO);
			}
			else
			{
				logger.error("ERRORS WRITING TEXT IN \"" + fileIO + "\" FILE", fileIO);
			}
			if (!fileIO.unlock(this))
			{
				logger.error("UNABLE TO UNLOCK \"" + fullname + "\" FILE-IO", fullname);
			}
			fileIO.dispose();
			return new TcpGenericMessage();
		}
	}
}
