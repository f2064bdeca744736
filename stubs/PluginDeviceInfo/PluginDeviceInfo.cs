// Stand-in for the Xam.Plugin.DeviceInfo package (not served), with only the members this project
// calls. The device is this machine playing an Android phone: the model is the machine name, the
// version the operating system's description, and the id a stable one read from /etc/machine-id
// (or, without it, made from the machine name).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
	public enum Platform { Android }

	public enum Idiom { Phone }

	public interface IDeviceInfo
	{
		string Id { get; }
		string Model { get; }
		string Version { get; }
		Platform Platform { get; }
		Idiom Idiom { get; }
	}
}

namespace Plugin.DeviceInfo
{
	public static class CrossDeviceInfo
	{
		public static IDeviceInfo Current { get; } = new MachineDeviceInfo();
	}

	internal class MachineDeviceInfo : IDeviceInfo
	{
		private const string MACHINE_ID_FILE = "/etc/machine-id";

		private readonly Lazy<string> id = new Lazy<string>(readId);

		public string Id => id.Value;

		public string Model => System.Environment.MachineName;

		public string Version => RuntimeInformation.OSDescription;

		public Platform Platform => Platform.Android;

		public Idiom Idiom => Idiom.Phone;

		private static string readId()
		{
			if (File.Exists(MACHINE_ID_FILE))
			{
				string machineId = File.ReadAllText(MACHINE_ID_FILE).Trim();
				if (machineId.Length >= 16)
				{
					return machineId.Substring(0, 16);
				}
			}
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(System.Environment.MachineName));
				return BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
			}
		}
	}
}
