// Stands in for MAUI's platform font sizes: named sizes (FontSize="Small") ask this service, which
// only the platform backends register; the sizes are Android's.
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Internals;

namespace FarmManagement.Device;

#pragma warning disable CS0612, CS0618
sealed class Fonts : IFontNamedSizeService
{
    [ModuleInitializer]
    internal static void Register() => DependencyService.Register<IFontNamedSizeService, Fonts>();

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small or NamedSize.Header => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
        NamedSize.Body or NamedSize.Subtitle => 16, NamedSize.Title => 24, NamedSize.Caption => 12, _ => 14,
    };
}
