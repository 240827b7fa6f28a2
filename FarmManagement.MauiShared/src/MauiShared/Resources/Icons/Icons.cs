/*
 * Glyph constants for the icon font, grouped in several static classes. The same Edit value
 * appears in MaterialRegularIcons, MaterialIconFont and Icons, and Remove matches Icons.remove, so
 * either name gives the same glyph.
 */
namespace FarmManagement.MauiShared.Resources.Icons
{
    // Glyphs (code points) of the Material Symbols icon font the apps load as "materialregular".

    public static class MaterialRegular
    {
        /// <summary>
        /// Must match the alias the font is registered under, or FontImageSource finds no font.
        /// </summary>
        public const string FontFamily = "materialregular";
        public const string Down = "\ue5db";
        public const string Phone = "\ue0cd";
        public const string Remove = "\ue15b";
    }

    public static class MaterialRegularIcons
    {
        public const string Edit = "\ue3c9";
    }

    public static class MaterialIconFont
    {
        public const string ArrowForward = "\ue5c8";
        public const string Details = "\ue3c8";
        public const string Edit = "\ue3c9";
    }

    public static class Icons
    {
        public const string edit = "\ue3c9";
        public const string remove = "\ue15b";
    }

    public static class Symbols
    {
        public const string Save = "\ue161";
    }
}
