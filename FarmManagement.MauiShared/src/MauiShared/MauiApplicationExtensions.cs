/*
 * Rebuilds the application's resources for a color theme. It clears them, then adds the base
 * colors, the chosen theme style and the shared styles, all resolved through AppCore.
 */
using FarmManagement.MauiShared.Resources.Styles;

namespace FarmManagement.MauiShared
{
    public static class MauiApplicationExtensions
    {
        public static void UseTheme(this Application @this, ColorTheme theme = ColorTheme.blue)
        {
            // Clearing first makes a repeated call replace the theme instead of stacking
            // dictionaries. A theme without a case adds nothing between the base colors and the
            // shared styles.
            @this.Resources.Clear();

            ResourceDictionary theming = null;

            var baseColors = AppCore.Get<BaseColors>();

            @this.Resources.Add(baseColors);

            switch (theme)
            { 
                case ColorTheme.green: theming = AppCore.Get<GreenStyle>(); break;
                case ColorTheme.blue: theming = AppCore.Get<BlueStyle>(); break;
            }

            if (theming != null)
            {
                @this.Resources.Add(theming);
            }

            var sharedStyles = AppCore.Get<MauiSharedStyles>();

            @this.Resources.Add(sharedStyles);
        }
    }
}
