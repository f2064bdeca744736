// Stand-in for the Xam.Plugin.Connectivity package (not served), with only the members this
// project calls, read from the machine's network interfaces: connected while an interface other
// than loopback or a tunnel is up; a wireless interface counts as WiFi, a wired one as Desktop, a
// mobile broadband one as Cellular.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
	public enum ConnectionType { Cellular, WiFi, Desktop, Other }

	public interface IConnectivity
	{
		bool IsConnected { get; }
		IEnumerable<ConnectionType> ConnectionTypes { get; }
	}
}

namespace Plugin.Connectivity
{
	public static class CrossConnectivity
	{
		public static IConnectivity Current { get; } = new NetworkInterfaceConnectivity();
	}

	internal class NetworkInterfaceConnectivity : IConnectivity
	{
		public bool IsConnected => activeInterfaces().Any();

		public IEnumerable<ConnectionType> ConnectionTypes => activeInterfaces().Select(i => typeOf(i.NetworkInterfaceType)).Distinct().ToList();

		private static IEnumerable<NetworkInterface> activeInterfaces()
		{
			return NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up
				&& i.NetworkInterfaceType != NetworkInterfaceType.Loopback
				&& i.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
		}

		private static ConnectionType typeOf(NetworkInterfaceType type)
		{
			switch (type)
			{
				case NetworkInterfaceType.Wireless80211:
					return ConnectionType.WiFi;
				case NetworkInterfaceType.Ethernet:
				case NetworkInterfaceType.Ethernet3Megabit:
				case NetworkInterfaceType.FastEthernetT:
				case NetworkInterfaceType.FastEthernetFx:
				case NetworkInterfaceType.GigabitEthernet:
					return ConnectionType.Desktop;
				case NetworkInterfaceType.Wwanpp:
				case NetworkInterfaceType.Wwanpp2:
					return ConnectionType.Cellular;
				default:
					return ConnectionType.Other;
			}
		}
	}
}
