/*
 * Contract for reading the theme state and looking up named colours.
 */
namespace FarmManagement.Core;

public interface IResourceColors
{
    bool IsDarkTheme();
    bool TryGetColor(string name, out object color);
}
