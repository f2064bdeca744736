// Stand-in for the Plugin.Permissions package (the phone's runtime permission prompts; not
// served), with only the members this project calls. Every permission is granted.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
	public enum Permission { Location, Storage }

	public enum PermissionStatus { Granted }

	public interface IPermissions
	{
		Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
		Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
	}
}

namespace Plugin.Permissions
{
	public static class CrossPermissions
	{
		public static IPermissions Current { get; } = new GrantingPermissions();
	}

	internal class GrantingPermissions : IPermissions
	{
		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			return Task.FromResult(PermissionStatus.Granted);
		}

		public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));
		}
	}
}
