/*
 * Collects a quality rating, remarks and a waste amount and closes with them as a SectorFeedback
 * result. Tapping the waste field opens a keyboard popup whose text edits are written into the
 * view model. On save, the checked radio button sets the quality, and the waste text is parsed
 * before the popup closes.
 */
using FarmManagement.Core;
using FarmManagement.Models;
using FarmManagement.MauiShared.Popups;
using FarmManagement.Views.PopUps.Work;
using CommunityToolkit.Maui.Markup;

using FarmManagement.Core.Language;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.FruitApp.ViewModels;

namespace FarmManagement.Views.Controls;

public partial class WorkOrderFeedbackPopup : AwaitablePopupPage
{
	/// <summary>
	/// Created once in the constructor, filled in by ApplyAndClose and handed back as the popup's
	/// result.
	/// </summary>
	SectorFeedback SectorFeedback;
	private readonly WorkOrderFeedbackPopupViewModel model;
	private readonly IPopupHandler popupHandler;

	public WorkOrderReadView? WorkOrderInfo { get; set; }

	public WorkOrderFeedbackPopup(WorkOrderFeedbackPopupViewModel model, IPopupHandler popupHandler)
	{
		SectorFeedback = new SectorFeedback();
		InitializeComponent();

		BindingContext = model;

		this.model = model;
		this.popupHandler = popupHandler;
		CloseWhenBackgroundIsClicked = false;

		txtWaste.TapGesture(() =>
		{
			_ = OpenKeyboard();
		});
	}

	private async Task OpenKeyboard()
	{
		// Stays false while the keyboard popup is open and returns to true once ShowAsync
		// completes.
		model.KeyboardIsClosed.Value = false;
		var popup = popupHandler.CreatePopup<KeyboardPopup>();
		popup.Text = model.Waste.Value;
		popup.TextChanged += Popup_TextChanged;
		await popup.ShowAsync<bool>();
		// Detaching after the popup closes stops this handler from changing Waste later.
		popup.TextChanged -= Popup_TextChanged;
		model.KeyboardIsClosed.Value = true;
	}

	private void Popup_TextChanged(object? sender, string e)
	{
		model.Waste.Value = e;
	}

	void SaveButton_Tapped(object? sender, EventArgs e)
	{
		ApplyAndClose();
	}

	void ApplyAndClose()
	{
		// If no radio button is checked, Quality is left unchanged.
		if (radioAcceptable.IsChecked)
		{
			SectorFeedback.Quality = ScaleScore.Acceptable;
		}
		else if (radioBad.IsChecked)
		{
			SectorFeedback.Quality = ScaleScore.Bad;
		}
		else if (radioGood.IsChecked)
		{
			SectorFeedback.Quality = ScaleScore.Good;
		}
		else if (radioGreat.IsChecked)
		{
			SectorFeedback.Quality = ScaleScore.Great;
		}

		SectorFeedback.Remarks = model.Remarks.Value;

		// Commas become dots, so "3,456" parses as 3.456 and rounds to 3.46. Null or unparsable
		// text leaves 0.
		double.TryParse(model.Waste.Value?.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture, out double doubleValue);
		SectorFeedback.AmountOfWaste = Math.Round(doubleValue, 2);

		Close(SectorFeedback);
	}
}
