/*
 * Gives business code a data folder and string preferences through IAppPreferences. On Windows
 * desktop the folder sits next to the entry assembly; on other platforms it is MAUI's app data
 * directory.
 */
using FarmManagement.Business.Interfaces;
using System.Reflection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
namespace FarmManagement.MauiExtensions
{
    public class AppPreferences : IAppPreferences
    {
        public string DataDirectory()
        {
            if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform == DevicePlatform.WinUI)
            {
                // The folder is derived from the executable's location. For example, an entry
                // assembly in C:\App gives C:\App\database. Nothing here creates that folder.
                var fi = new FileInfo(Assembly.GetEntryAssembly().Location);

                return Path.Combine(fi.Directory.FullName, "database");
            }

            return FileSystem.AppDataDirectory;
        }

        public string Get(string key, string defaultValue = null)
        {
            return Preferences.Get(key, defaultValue);
        }

        public void Set(string tokenKey, string content)
        {
            Preferences.Set(tokenKey, content);
        }
    }
}
