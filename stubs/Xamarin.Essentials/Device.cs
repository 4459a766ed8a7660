// Stand-in for Xamarin.Essentials' device and network calls, answered by this machine.
using System;
using System.IO;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>The phone's network: on, unless the host switches it off as airplane mode would (`network off`).</summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
    }

    public static class MainThread
    {
        /// <summary>Runs the action on the host's main loop, where Xamarin.Forms runs its own.</summary>
        public static void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TorsaNor", "cache")).FullName;
    }
}
