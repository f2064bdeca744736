using System;
using System.Linq;
using System.Threading;
using GalviNia.account;
using GalviNia.gateway;
using GalviNia.io.com;
using GalviNia.logger;
using GalviNia.service;
using Peers;
using Xunit;

namespace Tests.Protocol
{
	/// <summary>The core's address is process-wide (ServiceContext), so these run with the other environment tests.</summary>
	[Collection("Environment")]
	public class GatewayTransportTests
	{
		[Fact]
		public void GatewayGsmRetriesRegistrationUntilTheCoreAnswersAndTakesItsAccount()
		{
			int corePort = Net.FreePort(), serverPort = Net.FreePort();
			new Logger(2, "GatewayTest"); // its type initializer applies the default policy before the core address is set
			ServiceContext.CoreHostname = "127.0.0.1";
			ServiceContext.CorePort = corePort;
			// As GatewayGSM.Main builds it; no modem answers on port 1, so only the registration runs.
			var context = new GatewayContextCOM { Name = "T1", OnlyLocalhost = false, MaxDevices = 1, Parameter = new ComPortParameter { BitRate = 115200 }, Portname = "127.0.0.1:1" };
			var gateway = new GatewayGSM(serverPort, context);
			gateway.execute();

			Thread.Sleep(1000);
			Assert.False(gateway.Registred);
			Assert.True(gateway.Alive);
			using var core = new CorePeer(corePort);
			for (int wait = 0; wait < 150 && !gateway.Registred; wait++)
			{
				Thread.Sleep(100);
			}

			Assert.True(gateway.Registred);
			Account registered = Assert.Single(core.Registered);
			Assert.IsType<GatewayAccount>(registered);
			Assert.Equal(new int?[] { serverPort, 2, 1 }, new[] { registered.Port, registered.ScopeMask, registered.Status });
			Assert.NotNull(gateway.Account.AccountID);
			Assert.Equal(registered.AccountID, gateway.Account.AccountID);
			Assert.True(gateway.Alive);
		}
	}
}
