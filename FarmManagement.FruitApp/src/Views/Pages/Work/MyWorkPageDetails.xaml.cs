/*
 * A popup page that shows one work order and the person work orders in its team. Loading,
 * registrations, breaks, vacations, favourites and finishing are handed to
 * MyWorkPageDetailsViewModel, which is also the page's binding context. The dependency-injected
 * constructor builds the row template for pickedMembers in code. BeforeShowAsync loads the model
 * before the page appears. A row tap makes a registration for that person, while a row's options
 * button opens an action popup whose choice is routed to the TeamViewer_ handlers. Handlers that
 * wrap their work in try blocks send exceptions to ErrorLogHandler, and after edits that change
 * times the page reloads and rebuilds statistics.
 */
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
using Microsoft.Maui.Controls.Shapes;

namespace FarmManagement.Views.Pages.Work;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyWorkPageDetails : AwaitablePopupPage
{
	public const string Path = "work/page";

	private readonly MyWorkPageDetailsViewModel model;
	private readonly IPopupHandler popupHandler;
	private readonly ErrorLogHandler errorLogHandler;
	private readonly WorkProcessor workProcessor;

	/// <summary>
	/// This constructor only builds the XAML: the fields stay null and no row template or binding
	/// context is set, so handlers that use model or popupHandler need the other constructor.
	/// </summary>
	public MyWorkPageDetails()
	{
		// Creates the XAML-declared elements, so named elements are null until this call
		// completes.
		InitializeComponent();
	}

	public MyWorkPageDetails(
		MyWorkPageDetailsViewModel model,
		IPopupHandler popupHandler,
		ErrorLogHandler errorLogHandler,
		WorkProcessor workProcessor,
		WorkOrderStatisticsBuilder workOrderStatisticsHandler)
	{
		InitializeComponent();
		// This must follow InitializeComponent, because pickedMembers is created there.
		BindableLayout.SetItemTemplate(pickedMembers, CreateWorkItemTemplate());
		this.model = model;
		this.popupHandler = popupHandler;
		this.errorLogHandler = errorLogHandler;
		this.workProcessor = workProcessor;
		// Page-level XAML bindings resolve against the view model. Rows built from the template
		// take their bound item instead, which ButtonRegister_Clicked and Options_Clicked cast to
		// PersonWorkOrderViewModel.
		BindingContext = model;
	}

	/// <summary>
	/// Being async void, this would not pass an exception back to a caller, so load failures are
	/// logged here instead.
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


	/// <summary>
	/// Reads and writes the Value of the model's WorkOrderView, so setting it replaces the observed
	/// work order rather than changing it in place.
	/// </summary>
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
			// A null or empty selection leaves the team unchanged.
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
			// The popup is given the person work order, the person's name and the current work
			// order's sector.
			await popup.SetInfo(e.personWorkOrder.PersonWorkOrder, e.personWorkOrder.Name, CurrentWorkOrder.Sector);
			var result = await popup.ShowAsync<WorkOrderPersonEditResult>();
			// Changes are processed in this order: edited registrations, then related person work
			// orders, then the edited item itself with true passed. The page then reloads, and
			// statistics are rebuilt after the reload.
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
		try
		{
			var popup = popupHandler.CreatePopup<EmployeeVacationPopup>();
			popup.PersonDescription = e.personWorkOrder.Description;
			var result = await popup.ShowAsync<(DateTime date, int days)>();
			// A date equal to DateTime.MinValue, the default for the returned tuple, is treated as
			// no choice, so nothing is saved.
			if(result.date > DateTime.MinValue)
			{
				await model.SetVacation(e.personWorkOrder.PersonId, result.date, result.days);
				// Only the date parts are compared, against DateTime.UtcNow. A vacation starting
				// on a later day leaves the person's work order open.
				if(result.date.Date == DateTime.UtcNow.Date)
				{
					// Finish work order for person if they started vacation and it is today.
					await model.FinishPersonWorkOrder(e.personWorkOrder.Id);
				}
			}
		}
		catch (Exception ex)
		{
			await errorLogHandler.Log(ex);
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
		return await model.SelectNextWorkOrder();
	}

	/// <summary>
	/// The flow runs only after confirmation: pick the next work order, collect feedback if the
	/// work was started, move active persons, finish the order, then close the page.
	/// </summary>
	async Task FinishWork()
	{
		var confirm = await popupHandler.Confirm(Strings.FinishOrderTitle, Strings.FinishOrderQuestion);
		if (confirm)
		{
			try
			{
				var newWorkOrderId = "";
				// A next work order is only asked for when there are active persons and an open
				// work order; otherwise newWorkOrderId stays empty and nobody is moved.
				if (model.HasActivePersons() && model.HasOpenWorkOrder())
				{
					newWorkOrderId = await SelectNextWorkPopup();
				}

				// A work order that was never started finishes without feedback. If the feedback
				// popup for a started one returns null, nothing is finished or moved, and the
				// chosen next work order goes unused.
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
							// ToList above snapshots the active persons before any are added to
							// the new work order. All of them are moved before FinishOrder runs.
							await model.AddPersonToWorkOrder(newWorkOrderId, person.PersonId, true);
						}
					}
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
		// A null result means no feedback was given, and FinishWork then stops.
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
		// With no workers, only a notice is shown and nothing is started.
		if (!model.HasWorkers())
		{
			await popupHandler.Notify("Cannot start", "no workers added. first add people.");
		}
		else
		{
			// Workers are started first, then the work order, and only then is the displayed state
			// updated.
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
				// Start and stop are captured before the popup can edit the order, so
				// CorrectPersonTimesAfterEditWorkorderTimes can compare old and new values. Each
				// TimeSpan holds the full tick count of the DateTime, not only its time of day.
				var originalStart = TimeSpan.FromTicks(CurrentWorkOrder.Order.Started.Ticks);
				var originalEnd = TimeSpan.FromTicks(CurrentWorkOrder.Order.Stopped.Ticks);
				popup.SetInfo(model.CurrentWorkOrder.Order, model.CurrentWorkOrder.Location + " " + model.CurrentWorkOrder.Sector);
				var result = await popup.ShowAsync<bool?>();
				// A result of false or null skips every step, including saving.
				if (result is true)
				{
					var fixes = await model.CorrectPersonTimesAfterEditWorkorderTimes(originalStart, originalEnd);
					await model.SaveWorkOrder();
					// Copies the order's start into the observable Started so bound views show the
					// edited time.
					CurrentWorkOrder.Started.Value = CurrentWorkOrder.Order.Started;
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

			// Because saveOriginalStart is true, result equals the popup's answer; a true answer
			// reloads the page.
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
		// The model check and the reload run through the page's Dispatcher, so this can be called
		// from another thread. The method returns without waiting, and the page reloads only when
		// the check reports changes.
		Dispatcher.DispatchAsync(async () =>
		{
			if(await model.CheckForChangesInActiveWork(workOrderIds))
			{
				LoadData();
			}
		});
	}

	async void Start_Pauze_Click(object? sender, EventArgs e)
	{
		// A short break of 15 minutes; Start_Lunch_Click adds 30.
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
		// UpdateState runs on a thread-pool thread through Task.Run.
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
			// The sender is the row grid that owns the tap gesture, and its BindingContext is that
			// row's person work order. Errors are shown to the user before being logged.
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
		// popups; finally restores its CanOpenOptions binding (the local value replaced it) even
		// after an error.
		var btn = (Button)sender;
		try
		{
			// A tap that arrives while the button is disabled returns at once; finally still binds
			// it to CanOpenOptions again.
			if (!btn.IsEnabled)
			{
				return;
			}
			btn.IsEnabled = false;

			var btnModel = (FruitApp.ViewModels.PersonWorkOrderViewModel)((BindableObject)sender).BindingContext;
			var popup = popupHandler.CreatePopup<WorkOrderActionPopup>();
			popup.PersonId = btnModel.PersonId;
			popup.IsTeam = btnModel.IsTeam;
			// The action popup treats a person work order that has not ended as active.
			popup.IsActive = !btnModel.PersonWorkOrder.Ended;
			var result = await popup.ShowAsync<WorkOrderActionPopupResponse?>();

			if (result.HasValue)
			{
				switch (result.Value)
				{
					case WorkOrderActionPopupResponse.ChangeSector:
						// These handlers are async void and are not awaited, so the finally block
						// re-binds the button once each handler reaches its first await, not when
						// it completes.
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
			btn.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanOpenOptions.Value"));
		}
	}

	private void Close_Clicked(object sender, EventArgs e)
	{
		Close();
	}

	/// <summary>
	/// Each row is a rounded Border around a three-column grid. Row one holds the amount with its
	/// unit and the description, row two holds the start–stop times, and the options button spans
	/// both rows in the last column. Every label takes its colour from TextColor.Value.
	/// </summary>
	private DataTemplate CreateWorkItemTemplate()
	{
		return new DataTemplate(() =>
		{
			var grid = new Grid
			{
				Padding = new Thickness(10),
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(70)),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(40))
				}
			};
			grid.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId"));
			grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor.Value"));

			var tapGesture = new TapGestureRecognizer();
			// Tapping anywhere on a row outside the options button runs ButtonRegister_Clicked.
			tapGesture.Tapped += ButtonRegister_Clicked;
			grid.GestureRecognizers.Add(tapGesture);

			var amountLayout = new HorizontalStackLayout();
			Grid.SetRow(amountLayout, 0);
			Grid.SetColumn(amountLayout, 0);

			var amountLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				AutomationId = "Work_Picker_Amount",
				FontAttributes = FontAttributes.Bold
			};
			amountLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
			// "0.##" keeps at most two decimals and drops trailing zeros: 3 shows as "3", 12.5 as
			// "12.5" and 2.456 as "2.46".
			amountLabel.SetBinding(Label.TextProperty, new Binding("Amount.Value", stringFormat: "{0:0.##}"));
			amountLayout.Children.Add(amountLabel);

			var amountUnitLabel = new Label
			{
				HorizontalOptions = LayoutOptions.End,
				AutomationId = "Work_Picker_Amount_Unit",
				FontAttributes = FontAttributes.Bold
			};
			amountUnitLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
			amountUnitLabel.SetBinding(Label.TextProperty, new Binding("AmountLabel"));
			amountLayout.Children.Add(amountUnitLabel);

			grid.Children.Add(amountLayout);

			var descriptionLabel = new Label
			{
				FontAttributes = FontAttributes.Bold
			};
			Grid.SetRow(descriptionLabel, 0);
			Grid.SetColumn(descriptionLabel, 1);
			descriptionLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
			descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
			grid.Children.Add(descriptionLabel);

			var optionsLayout = new HorizontalStackLayout
			{
				Padding = new Thickness(0, 0, 10, 0)
			};
			Grid.SetRow(optionsLayout, 0);
			Grid.SetRowSpan(optionsLayout, 2);
			Grid.SetColumn(optionsLayout, 2);

			var optionsButton = new Button
			{
				AutomationId = "Work_Picker_Options",
				FontSize = 17,
				Padding = new Thickness(13, 0, 13, 0),
				StyleClass = new List<string> { "IconButton" },
				Text = "\uE5D4",
				FontFamily = "materialregular"
			};
			// Options_Clicked replaces this binding with a local false value while its popup is
			// open and restores the same path afterwards.
			optionsButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanOpenOptions.Value"));
			optionsButton.Clicked += Options_Clicked;
			optionsLayout.Children.Add(optionsButton);

			grid.Children.Add(optionsLayout);

			var timeLayout = new HorizontalStackLayout();
			Grid.SetRow(timeLayout, 1);
			Grid.SetColumn(timeLayout, 1);

			var startTimeLabel = new Label();
			// The start time is shown only once Started.Value is true; the " - " separator is
			// always visible.
			startTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Started.Value"));
			startTimeLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
			// The colon is escaped so the format prints it literally between hours and minutes.
			startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartTime.Value", stringFormat: "{0:hh\\:mm}"));
			timeLayout.Children.Add(startTimeLabel);

			var separatorLabel = new Label
			{
				Text = " - "
			};
			separatorLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
			timeLayout.Children.Add(separatorLabel);

			var stopTimeLabel = new Label();
			// The stop time stays hidden until Ended.Value is true.
			stopTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Ended.Value"));
			stopTimeLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
			stopTimeLabel.SetBinding(Label.TextProperty, new Binding("StopTime.Value", stringFormat: "{0:hh\\:mm}"));
			timeLayout.Children.Add(stopTimeLabel);

			grid.Children.Add(timeLayout);

			return new Border
			{
				Margin = new Thickness(7, 0, 7, 0),
				StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
				Content = grid
			};
		});
	}
}
