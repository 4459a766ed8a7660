// Stand-in for Xamarin.Essentials' SecureStorage, the phone's keystore-backed secure storage: the
// values are kept apart from the preferences, in a JSON file of their own beside preferences.json,
// created readable and writable by its owner only (0600).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TorsaNor", "securestorage.json");

        /// <summary>The value stored under the key, or null when there is none.</summary>
        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                if (!File.Exists(FilePath))
                {
                    // Created empty and made the owner's alone before any value is written to it.
                    File.Create(FilePath).Dispose();
                    OwnerOnly(FilePath);
                }
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Load() =>
            (File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null) ?? new Dictionary<string, string>();

        /// <summary>
        /// Sets the file's mode to 0600 (UnixFileMode.UserRead | UserWrite). netstandard2.0 has no
        /// File.SetUnixFileMode, the runtime that runs the app has, so it is called through reflection.
        /// </summary>
        private static void OwnerOnly(string path)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return;
            }
            var fileModeType = typeof(File).Assembly.GetType("System.IO.UnixFileMode", true);
            typeof(File).GetMethod("SetUnixFileMode", new[] { typeof(string), fileModeType }).Invoke(null, new[] { path, Enum.ToObject(fileModeType, Convert.ToInt32("600", 8)) });
        }
    }
}
