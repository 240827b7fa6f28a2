/*
 * Code-behind for a popup page; its constructor only builds the layout declared in the paired
 * XAML, leaving all other behavior to the base class.
 */
using FarmManagement.Extensions.Helpers;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.MauiShared.Classes;
using FarmManagement.MauiShared.Extensions;
using Microsoft.Maui.Graphics;
using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Pages.Interfaces;

namespace FarmManagement.Views.Pages.Work;

public partial class MyWorkPageDetails : AwaitablePopupPage
{
	public MyWorkPageDetails()
	{
		// Creates the XAML-declared elements, so named elements are null until this call
		// completes.
		InitializeComponent();
	}
}
