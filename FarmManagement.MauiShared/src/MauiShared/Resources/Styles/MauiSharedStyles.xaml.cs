/*
 * Code-behind for a shared style dictionary: constructing it runs InitializeComponent to load the
 * dictionary's compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace FarmManagement.MauiShared.Resources.Styles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MauiSharedStyles : ResourceDictionary
{
	public MauiSharedStyles()
	{
		InitializeComponent();
	}
}
