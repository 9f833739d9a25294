// Stand-in for Plugin.Permissions: the permission dialog is the device's; the phone grants a
// permission when it is requested.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// This enum has only Denied and Granted; the library's PermissionStatus also has Disabled,
    /// Restricted and Unknown.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public class BasePermission
    {
    }

    public class StoragePermission : BasePermission
    {
    }

    public class CrossPermissions
    {
        readonly HashSet<Type> granted = new HashSet<Type>();

        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(granted.Contains(typeof(T)) ? PermissionStatus.Granted : PermissionStatus.Denied);

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            granted.Add(typeof(T));
            Console.WriteLine($"permission: {typeof(T).Name} granted");
            return Task.FromResult(PermissionStatus.Granted);
        }
    }
}
