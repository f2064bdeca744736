/*
 * Logs out after first running AbortAction's steps on the current action and the device. That base
 * step returns true in every case, so the logout always runs, and its result becomes the
 * operation's result.
 */
using System;
using Xamarin.Forms;

using FidoUniversal.core.operation.listener;

using FidoUniversal.utility;

using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.db;
using GalviNia.utility;
using FidoUniversal.core.operation.synchronization.cloud;
using GalviNia.io.ethernet;
using FidoUniversal.core.operation.synchronization.server;
using GalviNia.io;
using TorneLor.utility;

namespace FidoUniversal.core.operation.message
{
    public class LogoutAction : AbortAction
    {

        public LogoutAction(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(Object data)
        {
            bool success = base.doExecute(data);

            if (success)
            {
                success = context.doLogout();
            }

            return success;
        }

    }
}
