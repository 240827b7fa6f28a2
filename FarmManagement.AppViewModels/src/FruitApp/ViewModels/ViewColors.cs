/*
 * Gives static access to named colors through a shared resolver, which must be assigned before any
 * call. Themed lookups prefix the base name with "Dark_" or "Light_", depending on the current
 * theme.
 */
using FarmManagement.Core;

namespace FarmManagement.FruitApp.ViewModels
{
    public static class ViewColors
    {
        public static IResourceColors resolver;

        public static bool TryGetColor(string name, out object color)
        {
            return resolver.TryGetColor(name, out color);
        }

        public static bool TryGetThemedColor(string baseName, out object color)
        {
            string prefix = IsDarkTheme() ? "Dark_" : "Light_";
            return resolver.TryGetColor(prefix + baseName, out color);
        }

        public static bool IsDarkTheme()
        {
            return resolver.IsDarkTheme();
        }

    }
}
