/*
 * Typed wrappers over MAUI's default Preferences store for string, int and bool values, exposed
 * through IDevicePreferenceHandler.
 */
using FarmManagement.Business.Interfaces;
using Microsoft.Maui.Storage;

namespace FarmManagement.MauiExtensions
{
    public class DevicePreferenceHandler : IDevicePreferenceHandler
    {
        public string Get(string name, string defaultValue = null)
        {
            return Preferences.Default.Get(name, defaultValue);
        }

        /// <summary>
        /// A missing key returns -1 unless the caller passes another default, so a stored -1 and an
        /// absent key look the same with the default.
        /// </summary>
        public int Get(string name, int defaultValue = -1)
        {
            return Preferences.Default.Get(name, defaultValue);
        }

        /// <summary>
        /// A missing key reads as false unless another default is given.
        /// </summary>
        public bool Get(string name, bool defaultValue = false)
        {
            return Preferences.Default.Get(name, defaultValue);
        }

        public void Set(string name, string value)
        {
            Preferences.Default.Set(name, value);
        }

        public void Set(string name, bool value)
        {
            Preferences.Default.Set(name, value);
        }

        public void Set(string name, int value)
        {
            Preferences.Default.Set(name, value);
        }
    }
}
