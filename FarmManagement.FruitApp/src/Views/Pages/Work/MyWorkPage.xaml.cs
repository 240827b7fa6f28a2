/*
 * Code-behind for a work-order list page that binds its view model and asks it to reload data on
 * navigation, on date selection, on toolbar refresh, after a new work order is created, and when a
 * change check reports updates. Load failures and navigation failures are passed to the error log
 * handler instead of being rethrown. Users who are only field team leaders get the date picker
 * buttons disabled, both when the page is built and on every navigation.
 */
using System.Threading.Tasks;
using FarmManagement.Core.Language;
using FarmManagement.Extensions;
using FarmManagement.Models;
using FarmManagement.MauiShared.Controls;
using CommunityToolkit.Maui.Converters;
using FarmManagement.Models.Core;
using Microsoft.Maui.Dispatching;
using FarmManagement.Business.Data;
using FarmManagement.Business.Helpers;
using FarmManagement.MauiShared;
using FarmManagement.FruitApp.ViewModels;
using System.Text.Json;
using System;
using System.Collections.Generic;
using FarmManagement.Core;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;

namespace FarmManagement.Views.Pages.Work;

public partial class MyWorkPage : ContentPage, FarmManagement.Extensions.INavigatedComponent, IMauiResumableComponent
{
    public const string Path = "work/page";
	private readonly MyWorkPageViewModel model;
	private readonly ApplicationViewState applicationViewState;
	private readonly IPopupHandler popupHandler;
	private readonly ErrorLogHandler errorLogHandler;
	private readonly WorkProcessor workProcessor;
	private readonly WorkOrderStatisticsBuilder workOrderStatisticsHandler;

	public MyWorkPage(
		MyWorkPageViewModel model,
		ApplicationViewState applicationViewState,
		IPopupHandler popupHandler,
		ErrorLogHandler errorLogHandler,
        WorkProcessor workProcessor,
		WorkOrderStatisticsBuilder workOrderStatisticsHandler)
	{
		InitializeComponent();
		this.model = model;
		this.applicationViewState = applicationViewState;
		this.popupHandler = popupHandler;
		this.errorLogHandler = errorLogHandler;
		this.workProcessor = workProcessor;
		this.workOrderStatisticsHandler = workOrderStatisticsHandler;

		// XAML bindings resolve against the view model, so the page itself holds no list state.
		BindingContext = model;
		this.datePicker.DaySelected += DatePicker_DaySelected;

		// This is checked again in Navigated, because it reads the shared view state rather than a
		// value fixed at construction.
		if (this.applicationViewState.IsFieldTeamLeaderOnly())
			this.datePicker.EnableButtons.Set(false);
	}

	public async Task Navigated()
	{
		try
		{
			if (applicationViewState.IsFieldTeamLeaderOnly())
				this.datePicker.EnableButtons.Set(false);

			datePicker.Initialize();
			// Only this call passes true for initialLoad; every other reload uses the default
			// false.
			LoadData(true);
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
		}
	}

	/// <summary>
	/// Catches and logs exceptions from model.Load, so none reach the event handlers that call
	/// this.
	/// </summary>
	async Task LoadData(bool initialLoad = false)
	{
		try
		{
			await model.Load(initialLoad);
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
		}
	}

	private void DatePicker_DaySelected(object? sender, DateTime e)
	{
		LoadData();
	}

	private void ToolbarItem_Clicked(object sender, EventArgs e)
	{
		LoadData();
	}

	void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		// The tapped element's binding context is taken as the work order row to open.
		var item = (sender as BindableObject).BindingContext as WorkOrderReadView;
		model.Open(item);
	}

	private async void ToolbarNew_Clicked(object sender, EventArgs e)
	{
		try
		{
			// Reloads only when the view model reports that a work order was created.
			var success = await model.NewWorkOrder();
			if (success)
			{
				LoadData();
			}
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
		}
	}

	internal void CheckForChanges(IEnumerable<string> workOrderIds)
	{
		// Runs on the page's dispatcher, so the change check and any reload happen on the UI
		// thread.
		Dispatcher.DispatchAsync(async () =>
		{
			var result = await model.CheckForChangesInActiveWork(workOrderIds);
			if (result)
				LoadData();
		});
	}

	public async Task ApplicationResumed()
	{
		// Task.Run moves the view model's resume work onto a thread-pool thread.
		await Task.Run(() => model.Resumed());
	}

	public async Task ApplicationStopped()
	{
		await Task.CompletedTask;
	}

	private void ToolbarItem_ShowFinished_Clicked(object sender, EventArgs e)
	{
		// Only sets the bindable flag; no reload is started here.
		this.model.ShowFinished.Value = true;
	}

	private async void ToolbarItem_SortSettings_Clicked(object sender, EventArgs e)
	{
		await model.SetSortingPreferences();
	}
}
