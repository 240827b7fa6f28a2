/*
 * Popup page for editing a plant source: a caller passes the source to Initialize, which forwards
 * it to the view model, and either save button awaits the model's save before closing the popup
 * with true.
 */
namespace FarmManagement.Plants.Views.Pages.Popups;

using System;
using System.Threading.Tasks;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.PlantsApp.ViewModels;

public partial class PlantSourceEdit : FarmManagement.MauiShared.Extensions.AwaitablePopupPage
{
	private PlantSourceEditViewModel model;

	/// <summary>
	/// The same model instance serves as the binding context and as the target of Initialize and
	/// both save handlers.
	/// </summary>
	public PlantSourceEdit(PlantSourceEditViewModel model)
	{
		InitializeComponent();
		BindingContext = model;
		this.model = model;
		CloseWhenBackgroundIsClicked = true;
	}

	protected override async void AfterShowAsync()
	{
	}

	public async Task Initialize(PlantSourceViewModel plantSource)
	{
		await model.Initialize(plantSource);
	}

	private async void Save_new_clicked(object sender, EventArgs e)
	{
		// Close runs only after Save completes; if Save throws, Close is never reached.
		await model.Save();
		Close(true);
	}

	private async void Save_Clicked(object sender, EventArgs e)
	{
		await model.Save();
		Close(true);
	}
}
