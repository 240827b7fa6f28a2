/*
 * Shows the main screen by binding MainPageViewModel and asking it to reload whenever the page
 * loads, is navigated to or sync stats change. The toolbar button instead resets the sync times so
 * that all data syncs again. A reload requested while one is running is queued by the view model
 * and runs once afterwards.
 */
using System.Threading.Tasks;
using FarmManagement.Extensions;
using FarmManagement.Views.Pages;
using Mopups.Services;
using FarmManagement.Business;
using static Microsoft.Maui.ApplicationModel.Permissions;
using FarmManagement.Service.Interfaces;
using Microsoft.Maui.Media;
using Microsoft.Extensions.DependencyInjection;
using FarmManagement.AppViewModels;

namespace FarmManagement.Views.Pages;

public partial class MainPage : ContentPage, INavigatedComponent
{
    public const string Path = "home/page";
    readonly MainPageViewModel pageViewModel;
    public MainPage(MainPageViewModel pageViewModel)
	{
		InitializeComponent();
        this.pageViewModel = pageViewModel;
        BindingContext = pageViewModel;
        // Set here, before any sync, because the view model schedules clearing of the sync log
        // through this dispatcher.
        pageViewModel.Dispatcher = Dispatcher;
        Loaded += MainPage_Loaded;
    }
    
	
    public async Task Navigated()
    {

        Reload();
    
    }

	internal void UpdateSyncStats() {
		Reload();
	}

    private void MainPage_Loaded(object sender, EventArgs e)
    {
	    Reload();
    }

    private async Task Reload()
    {
	    await pageViewModel.Load();
    }

	private async void ToolbarItem_Clicked(object sender, EventArgs e) {
		await pageViewModel.ReloadData();
	}
}
