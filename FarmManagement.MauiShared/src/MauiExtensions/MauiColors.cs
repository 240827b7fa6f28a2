/*
 * Looks up named resources in the running application's dictionaries and reports whether the app
 * currently runs in the dark theme.
 */
using FarmManagement.Core;
namespace FarmManagement.MauiExtensions
{
    public class MauiColors : IResourceColors
    {
        public bool TryGetColor(string name, out object color)
        {
            return Application.Current.Resources.TryGetValue(name, out color);
        }

        public bool IsDarkTheme()
        {
            return Application.Current.RequestedTheme == 
                Microsoft.Maui.ApplicationModel.AppTheme.Dark;
        }
    }
}
