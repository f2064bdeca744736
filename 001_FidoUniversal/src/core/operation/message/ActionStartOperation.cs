/*
 * Records the action mode sent with an action-start message and reports success. Later code reads
 * the stored value back through ActionMode.
 */
using System;

using Newtonsoft.Json;
using GalviNia.io.ethernet;
using GalviNia.io;
using GalviNia.logger;
using FidoUniversal.core.device;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.utility;
using FidoUniversal.core.operation.simple;
using FidoUniversal.webbabel.domain.mask;
using FidoUniversal.core.operation.synchronization.server;
using GalviNia.message.id;
using FidoUniversal.webprotection.domain;
using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.core.operation.listener;
using FidoUniversal.core.operation.async;
using FidoUniversal.core.operation.message;
using TorneLor.utility;
using FidoUniversal.jalroza.operation;
using FidoUniversal.jalroza.domain.id;

namespace FidoUniversal.core.operation.message
{
	public class ActionStartOperation : MessageOperation<int>
	{
		private int actionMode;

		public int ActionMode
		{
			get { return actionMode; }
		}

		public ActionStartOperation(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
			// Progress and results of this operation go to a DefaultListener built on the same
			// context.
			listener = new DefaultListener(context);
		}

		protected override bool doExecute(Int32 data)
		{
			// The payload is kept without any range check, so any int, including 0 or a negative
			// value, becomes ActionMode.
			actionMode = data;
			return true;
		}
	}
}
