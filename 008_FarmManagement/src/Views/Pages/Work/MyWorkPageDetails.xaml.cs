using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Business.Helpers;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.FruitApp.ViewModels.EditWork;
using FarmManagement.Models;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Views.Controls;
using FarmManagement.Views.PopUps;
using FarmManagement.Views.PopUps.Work;

namespace FarmManagement.Views.Pages.Work;

public partial class MyWorkPageDetails : AwaitablePopupPage
{
	public const string Path = "work/page";

	private readonly MyWorkPageDetailsViewModel model;
	private readonly IPopupHandler popupHandler;
	private readonly ErrorLogHandler errorLogHandler;
	private readonly WorkProcessor workProcessor;

	public MyWorkPageDetails(
		MyWorkPageDetailsViewModel model,
		IPopupHandler popupHandler,
		ErrorLogHandler errorLogHandler,
		WorkProcessor workProcessor,
		WorkOrderStatisticsBuilder workOrderStatisticsHandler)
	{
		InitializeComponent();
		this.model = model;
		this.popupHandler = popupHandler;
		this.errorLogHandler = errorLogHandler;
		this.workProcessor = workProcessor;
		BindingContext = model;
	}

	/// <summary>
	/// async void, so any failure must be caught here; otherwise it would crash the app instead of
	/// being logged.
	/// </summary>
	protected override async void BeforeShowAsync()
	{
		try
		{
			await LoadData();
		}
		catch (Exception e)
		{
			await errorLogHandler.Log(e);
		}
	}


	public FruitApp.ViewModels.WorkOrderReadView CurrentWorkOrder 
	{ 
		get => model.WorkOrderView.Value;
		set => model.WorkOrderView.Value = value; 
	}

	public List<FruitApp.ViewModels.WorkOrderReadView> AllWorkOrders
	{
		get => model.WorkOrders;
		set => model.WorkOrders = value;
	}

	async Task LoadData()
	{
		await model.Load();
	}

	private async void AddMember_Tapped(object? sender, EventArgs e)
	{
		try
		{
			var result = await popupHandler.CreatePopup<AddTeamMemberPopUp>().ShowAsync<IEnumerable<Person>>();
			// A cancelled or empty selection adds nobody.
			if (result != null && result.Any())
			{
				await model.TryAddPersons(result);
			}
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
		}
	}

	private async void TeamViewer_FinishWork(object? sender, (string personId, string personWorkOrderId) e)
	{
		try
		{
			await model.FinishPersonWorkOrder(e.personWorkOrderId);
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
		}
	}

	private async void TeamViewer_ShowDetails(object? sender, (FruitApp.ViewModels.PersonWorkOrderViewModel personWorkOrder, string personWorkOrderId) e)
	{
		try
		{
			var popup = popupHandler.CreatePopup<ViewWorkOrderPersonRegistrationsPopup>();
			await popup.SetInfo(e.personWorkOrder.PersonWorkOrder, e.personWorkOrder.Name);
			var result = await popup.ShowAsync<WorkOrderPersonEditResult>();
			// The three lists are processed in order (registrations, related person orders, then
			// the edited item) before reloading, so the reload and statistics see every change.
			if (result.HasChanges())
			{
				await workProcessor.Process(result.Editregistrations.Select(w => w.Item).ToList());
				await workProcessor.Process(result.RelatedPersonWorkOrders.Select(w => w.Item).ToList());
				await workProcessor.Process(result.EditItem.Item, true);
				await LoadData();
				model.ReloadStatistics();
			}
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
		}
	}

	private async void TeamViewer_SetVacation(object? sender, (FruitApp.ViewModels.PersonWorkOrderViewModel personWorkOrder, string personWorkOrderId) e)
	{
		var popup = popupHandler.CreatePopup<EmployeeVacationPopup>();
		popup.PersonDescription = e.personWorkOrder.Description;
		var result = await popup.ShowAsync<(DateTime date, int minutes)>();
		// DateTime.MinValue means the leave popup was cancelled; nothing is set then.
		if(result.date > DateTime.MinValue)
		{
			model.SetVacation(e.personWorkOrder.PersonId, result.date, result.minutes);
			// Compared against the UTC date, so near midnight local time the leave may or may not
			// count as today.
			if(result.date.Date == DateTime.UtcNow.Date)
			{
				// Finish work order for person if they started vacation and it is today.
				await model.FinishPersonWorkOrder(e.personWorkOrder.Id);
			}
		}
	}

	private async void TeamViewer_ToggleFavourite(object? sender, (string personId, bool isFavourite) e)
	{
		await model.ToggleFavourite(e.personId, e.isFavourite);
	}

	private async void TeamViewer_ChangeSector(object? sender, string personId)
	{
		try
		{
			await model.TrySelectNextSectorForPerson(personId);
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
		}
	}

	async Task<string> SelectNextWorkPopup()
	{
		var result = await model.SelectNextWorkOrder();
		return result;
	}

	async Task FinishWork()
	{
		var confirm = await popupHandler.Confirm(Strings.FinishOrderTitle, Strings.FinishOrderQuestion);
		if (confirm)
		{
			try
			{
				var newWorkOrderId = "";
				// The next order is chosen before feedback, and only when someone is still working
				// and another open order exists; otherwise the id stays empty and nobody is moved.
				if (model.HasActivePersons() && model.HasOpenWorkOrder())
				{
					newWorkOrderId = await SelectNextWorkPopup();
				}

				// An order that never started needs no feedback; a started order finishes only if
				// the feedback popup returns a result, so cancelling it leaves the order open.
				var finished = !model.WorkOrderView.Value.IsStarted();
				if (!finished)
				{
					finished = await CollectWorkFeedback();
				}

				if (finished)
				{
					if (!string.IsNullOrEmpty(newWorkOrderId))
					{
						// Move active persons to new work order.
						foreach (var person in model.ActivePersons().ToList())
						{
							await model.AddPersonToWorkOrder(newWorkOrderId, person.PersonId, true);
						}
					}
					// Persons are moved before the order is finished, so they are still counted as
					// active when the loop runs.
					await model.FinishOrder();
					Close();
				}
			}
			catch (Exception ex)
			{
				await errorLogHandler.Log(ex);
			}
		}
	}

	async Task<bool> CollectWorkFeedback()
	{
		var result = await popupHandler.CreatePopup<WorkOrderFeedbackPopup>().ShowAsync<SectorFeedback>();
		if (result != null)
		{
			model.Feedback(result);
			return true;
		}
		return false;
	}

	async void BeginWork_Clicked(object sender, System.EventArgs e)
	{
		// Starting needs at least one worker; without one, the user is told and nothing is
		// started.
		if (!model.HasWorkers())
		{
			await popupHandler.Notify("Cannot start", "no workers added. first add people.");
		}
		else
		{
			// Workers are started before the order is marked started, and the view state is
			// refreshed last.
			await model.StartAllWorkers();
			await model.EnsureWorkIsStarted();
			model.UpdateState();
		}
	}

	async void FinishWork_Clicked(object sender, System.EventArgs e)
	{
		await FinishWork();
	}

	async void ToolbarOptions_Clicked(object sender, System.EventArgs e)
	{
		if (model.WorkOrderView != null)
		{
			try
			{
				var popup = popupHandler.CreatePopup<WorkOrderConfigurationPopup>();
				// Start and stop are captured as tick spans before the popup can edit the order,
				// so person times can be corrected against the old range afterwards.
				var originalStart = TimeSpan.FromTicks(CurrentWorkOrder.Order.Started.Ticks);
				var originalEnd = TimeSpan.FromTicks(CurrentWorkOrder.Order.Stopped.Ticks);
				popup.SetInfo(model.CurrentWorkOrder.Order, model.CurrentWorkOrder.Location + " " + model.CurrentWorkOrder.Sector);
				var result = await popup.ShowAsync<bool?>();
				if (result is true)
				{
					// Person times are corrected before the work order is saved; a reload follows
					// only when at least one person time was changed.
					var fixes = await model.CorrectPersonTimesAfterEditWorkorderTimes(originalStart, originalEnd);
					await model.SaveWorkOrder();
					if (fixes)
					{
						// Reload needed for updating start and end times of workorder for persons in workorder.
						await model.Load();
					}
					model.ReloadStatistics();
				}
			}
			catch (Exception ex)
			{
				await errorLogHandler.Log(ex);
			}
		}
	}

	async void SaveDefaultTeam_Tapped(object sender, EventArgs e)
	{
		await model.AddDefaultTeam();
	}

	private void ToolbarItem_Clicked(object sender, EventArgs e)
	{
		LoadData();
	}

	private async void ToolbarNew_Clicked(object sender, EventArgs e)
	{
		var saveOriginalStart = true;

		try
		{
			var popup = popupHandler.CreatePopup<EmergencyNewWorkOrderPopup>();

			if (model.WorkOrderView != null)
			{
				var copyOfOriginal = await model.GetWorkOrder(model.CurrentWorkOrder.Id);
				popup.SetInitialValues(copyOfOriginal);
			}

			// saveOriginalStart is always true here, so the result is just whether the popup
			// returned true; the list is reloaded only then.
			var result = saveOriginalStart & await popup.ShowAsync<bool>();

			if (result)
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
		// Runs on the UI dispatcher, because the model change check and reload touch bound state.
		Dispatcher.DispatchAsync(async () =>
		{
			if(await model.CheckForChangesInActiveWork(workOrderIds))
			{
				LoadData();
			}
		});
	}

	/// <summary>
	/// The break buttons differ only in length: a short pause adds 15 minutes, lunch adds 30;
	/// resuming ends whichever break is running.
	/// </summary>
	async void Start_Pauze_Click(object? sender, EventArgs e)
	{
		await model.AddBreak(TimeSpan.FromMinutes(15));
	}

	async void ResumeWork_Clicked(object? sender, EventArgs e)
	{
		await model.EndBreak();
	}

	async void Start_Lunch_Click(object? sender, EventArgs e)
	{
		await model.AddBreak(TimeSpan.FromMinutes(30));
	}

	public async Task ApplicationResumed()
	{
		// UpdateState runs on a thread pool thread here, unlike the other calls, which run on the
		// UI thread.
		await Task.Run(model.UpdateState);
	}

	public async Task ApplicationStopped()
	{
		await Task.CompletedTask;
	}

	async void ToolbarItem_SortSettings_Clicked(object sender, EventArgs e)
	{
		await model.SetSortingPreferences();
	}

	async void ButtonRegister_Clicked(object sender, TappedEventArgs e)
	{
		try
		{
			var btnModel = (FruitApp.ViewModels.PersonWorkOrderViewModel)((BindableObject)sender).BindingContext;
			await model.MakeRegistration(btnModel);
		}
		catch (Exception ex)
		{
			await DisplayAlert("Error", ex.Message, "ok");
			await errorLogHandler.Log(ex);
		}
	}

	async void Options_Clicked(object sender, EventArgs e)
	{
		// The button is disabled while its popup is open so repeated taps do not open several
		// popups; finally re-enables it even after an error.
		var btn = (Button)sender;
		try
		{
			// A tap that arrives while the button is disabled returns at once; finally still sets
			// it enabled again.
			if (!btn.IsEnabled)
			{
				return;
			}
			btn.IsEnabled = false;

			var btnModel = (FruitApp.ViewModels.PersonWorkOrderViewModel)((BindableObject)sender).BindingContext;
			var popup = popupHandler.CreatePopup<WorkOrderActionPopup>();
			popup.PersonId = btnModel.PersonId;
			popup.IsTeam = btnModel.IsTeam;
			// The popup treats a person as active until their person work order has ended.
			popup.IsActive = !btnModel.PersonWorkOrder.Ended;
			var result = await popup.ShowAsync<WorkOrderActionPopupResponse?>();

			if (result.HasValue)
			{
				// Handlers are async void and not awaited, so the button is re-enabled as soon as
				// the chosen action starts, not when it finishes.
				switch (result.Value)
				{
					case WorkOrderActionPopupResponse.ChangeSector:
						TeamViewer_ChangeSector(this, btnModel.PersonId);
						break;
					case WorkOrderActionPopupResponse.MarkFavourite:
						TeamViewer_ToggleFavourite(this, (btnModel.PersonId, true));
						break;
					case WorkOrderActionPopupResponse.RemoveFavourite:
						TeamViewer_ToggleFavourite(this, (btnModel.PersonId, false));
						break;
					case WorkOrderActionPopupResponse.FinishWork:
						TeamViewer_FinishWork(this, (btnModel.PersonId, btnModel.Id));
						break;
					case WorkOrderActionPopupResponse.SetVacation:
						TeamViewer_SetVacation(this, (btnModel, btnModel.Id));
						break;
					case WorkOrderActionPopupResponse.Details:
						TeamViewer_ShowDetails(this, (btnModel, btnModel.Id));
						break;
					default:
						break;
				}
			}
		}
		catch (Exception ex)
		{
			await DisplayAlert("Error", ex.Message, "ok");
			await errorLogHandler.Log(ex);
		}
		finally
		{
			btn.IsEnabled = true;
		}
	}

	private void Close_Clicked(object sender, EventArgs e)
	{
		Close();
	}
}
