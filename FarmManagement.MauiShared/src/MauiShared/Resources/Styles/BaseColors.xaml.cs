/*
 * Code-behind for the shared color dictionary: its constructor's InitializeComponent call loads
 * the compiled XAML colors and brushes.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace FarmManagement.MauiShared.Resources.Styles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BaseColors : ResourceDictionary
{
	public BaseColors()
	{
		InitializeComponent();
	}
}
