/*
 * Code-behind for the blue theme set: constructing it loads the six device, primary and secondary
 * color keys that GreenStyle also defines.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace FarmManagement.MauiShared.Resources.Styles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BlueStyle : ResourceDictionary
{
	public BlueStyle()
	{
		InitializeComponent();
	}
}
