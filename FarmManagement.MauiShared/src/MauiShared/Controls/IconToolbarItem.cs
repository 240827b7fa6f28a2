/*
 * Setting IconGlyph builds a new FontImageSource from the glyph and the MaterialRegular font
 * family and assigns it as IconImageSource. The callback runs only when the value changes, so an
 * item keeps no icon until a glyph is assigned, and each later change replaces the image source.
 */
namespace FarmManagement.MauiShared.Controls;

/// <summary>A toolbar item whose icon is a glyph of the app's icon font.</summary>
public class IconToolbarItem : ToolbarItem
{
    public static readonly BindableProperty IconGlyphProperty = BindableProperty.Create(
        nameof(IconGlyph), typeof(string), typeof(IconToolbarItem), null,
        propertyChanged: (b, o, n) => ((IconToolbarItem)b).IconImageSource = new FontImageSource
        {
            Glyph = (string)n,
            FontFamily = FarmManagement.MauiShared.Resources.Icons.MaterialRegular.FontFamily
        });

    public string IconGlyph
    {
        get => (string)GetValue(IconGlyphProperty);
        set => SetValue(IconGlyphProperty, value);
    }
}
