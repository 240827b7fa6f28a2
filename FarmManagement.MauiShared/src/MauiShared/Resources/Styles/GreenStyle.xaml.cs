/*
 * Code-behind for the green theme set, which has the same keys as BlueStyle, so either set can
 * supply them.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace FarmManagement.MauiShared.Resources.Styles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GreenStyle : ResourceDictionary
{
	public GreenStyle()
	{
		InitializeComponent();
	}
}
