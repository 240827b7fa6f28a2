/*
 * Hosts a page with a menu bar whose children callers add through MenuBarContent, and a content
 * area that MainContent reads or replaces.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui;

namespace FarmManagement.Views.Pages;

public partial class MenuBarPage : ContentPage
{
	public IList<IView> MenuBarContent => MenuBar.Children;
	public View MainContent
	{
		get => ContentView.Content;
		set => ContentView.Content = value;
	}

	public MenuBarPage()
	{
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();

    }
}
