/*
 * Runs a GSM gateway process. It builds a COM-port context from the command-line name and
 * GalviNiaPolicy, starts the gateway service and keeps the process alive while the service runs,
 * with its modem connector built from the context's port name and parameters.
 */
using System;

using TorneLor.utility;

using GalviNia.io;
using GalviNia.io.com;
using GalviNia.io.modem;

namespace GalviNia.gateway
{
	public class GatewayGSM : GatewayService<ModemConnector, GatewayContextCOM>
	{
		public GatewayGSM(int port, GatewayContextCOM context) : base(port, "GatewayGSM", context)
		{
		}

		public override int? ScopeMask
		{
			get
			{
				return 2;
			}
		}

		public override string Hello
		{
			get
			{
				return "GATEWAY-GSM";
			}
		}

		protected internal override ModemConnector DeviceConnector
		{
			get
			{
				GatewayContextCOM ctx = Context;
				// Each read builds a new connector; GatewayService reads this property once in its
				// constructor and keeps that instance.
				return new ModemConnector(this, ctx.Portname, ctx.Parameter);
			}
		}

		public static void Main(string[] args)
		{
			try
			{
				GalviNiaPolicy policy = new GalviNiaPolicy();

				string name = "";

				// args[0] is the gateway name that the policy uses to look up the COM port and the
				// server port; without arguments the empty name is used.
				if ((args != null) && (args.Length > 0))
				{
					name = args[0];
				}
				if ((args != null) && (args.Length > 1))
				{
					string msisdn = args[1];
				}
				if ((args != null) && (args.Length > 2))
				{
					string pin = args[2];
				}

				GatewayContextCOM ctx = new GatewayContextCOM();
				ctx.Name = name;
				ctx.OnlyLocalhost = false;
				ctx.MaxDevices = 1;
				{
					ComPortParameter parameter = new ComPortParameter();
					parameter.BitRate = 115200;
					ctx.Parameter = parameter;
				}
				ctx.Portname = policy.getGatewayGsmComPort(name);

				GatewayGSM serviceGateway = new GatewayGSM(policy.getGatewayGsmServerPort(name), ctx);
				serviceGateway.execute();

				// Polls Alive so that Main does not return while the service is still running.
				while (serviceGateway.Alive)
				{
					MonitorUtility.sleeping(10000);
				}
			}
			catch (Exception)
			{
			}
		}
	}

}
