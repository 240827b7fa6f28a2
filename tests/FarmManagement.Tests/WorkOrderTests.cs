/*
 * Drives the Fruit app through scripted tap, wait, pick and type commands on an AppHarness, then
 * checks both the rendered screen text and the work orders and person rows read back through the
 * data handlers. MyWork opens a signed-in My work page, NewOrder fills and saves the new-order
 * form, and Orders and Rows read the stored results. Lists, statistics and moves finish in the
 * background, so several checks poll with short delays before asserting. One test edits an order
 * from a second device on the same cloud and waits for the app's timed sync to bring the change
 * in. The Cloud collection keeps these tests from running in parallel with the other tests in it.
 */
using System.Diagnostics;
using FarmManagement.Business.Data;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Views.Pages.Work;
using Microsoft.Maui.Controls;

namespace FarmManagement.Tests;

/// <summary>A team leader's work orders in the Fruit app (My work and the order's details), on the seeded master data.</summary>
[Collection("Cloud")]
public class WorkOrderTests
{
    /// <summary>
    /// Returns a signed-in harness already on the Work tab: it waits for the sync to finish before
    /// tapping the tab, and then for Date_Next so the page is loaded. The caller owns the harness
    /// and disposes it.
    /// </summary>
    private static AppHarness MyWork()
    {
        var app = new AppHarness("fruit");
        app.SignIn();
        app.Run("wait Sync now", "tap tabWork", "wait Date_Next");
        return app;
    }

    /// <summary>
    /// The tap parameter picks the control that opens the form. Crop and variety are picked first,
    /// and the sector picker is awaited until it offers N1. The screen text after the saved order
    /// shows kg/h is returned.
    /// </summary>
    private static string NewOrder(AppHarness app, string tap = "newWorkButton") => app.Run($"tap {tap}", "wait NewWork_SaveButton",
        "pick NewWork_CropPicker Strawberry", "pick NewWork_CropVarietyPicker Elsanta", "wait NewWork_SectorPicker \"\" [N1]",
        "pick NewWork_SectorPicker N1", "tap NewWork_SaveButton", "wait kg/h");

    /// <summary>
    /// Reads the signed-in user's current work through the handler and copies the response into an
    /// array.
    /// </summary>
    private static async Task<WorkOrder[]> Orders(AppHarness app) => [.. (await app.Get<WorkOrderHandler>().GetMyWork()).Response];

    /// <summary>
    /// Polls up to 100 times, 100 ms apart (about 10 s), until the predicate holds. It then reads
    /// once more, so the result can still fail the predicate if time ran out.
    /// </summary>
    private static async Task<WorkOrder[]> Orders(AppHarness app, Func<WorkOrder[], bool> until)
    {
        for (var i = 0; i < 100 && !until(await Orders(app)); i++) await Task.Delay(100);
        return await Orders(app);
    }

    private static async Task<PersonWorkOrder[]> Rows(AppHarness app, WorkOrder order) =>
        [.. (await app.Get<WorkOrderPersonHandler>().GetByWorkOrder(order.Id)).Response];

    [Fact]
    public async Task A_new_order_takes_the_picked_master_data_and_gets_its_team_row()
    {
        using var app = MyWork();
        // With no master data picked yet, the Save button starts disabled.
        Assert.Contains("NewWork_SaveButton \"Save\" (disabled)", app.Run("tap newWorkButton", "wait NewWork_SaveButton"));
        app.Run("tap Cancel");
        var shown = NewOrder(app, "New");
        // The sector must not show its name twice in the order's title.
        Assert.DoesNotContain("N1 | N1", shown);
        var order = Assert.Single(await Orders(app));
        // The ids are those of the seeded master data matching the picked strawberry, Elsanta and
        // N1.
        Assert.Equal(("-Sector000000000001", "-CropCycle000000001", "-FruitBox0000000001", RegistrationType.Amount),
            (order.SectorId, order.CropCycleId, order.BoxId, order.RegistrationType));
        // A new order starts with exactly one person row, and it is the team row.
        Assert.True(Assert.Single(await Rows(app, order)).IsTeam);
        Assert.Contains("Tray 5 kg", app.Screen);
    }

    [Fact]
    public async Task Members_come_from_a_search_typed_with_capitals_and_from_my_favourites()
    {
        using var app = MyWork();
        NewOrder(app);
        // The search text starts with a capital letter. Wim is added from the search, then Pia
        // from the favourites, and each wait matches the name shown after its employee number.
        app.Run("tap North field", "wait Work_AddWorker", "tap Work_AddWorker", "wait AddPerson_Apply", "type txtSearch Wim", "wait Wim Worker",
            "tap Wim Worker", "tap AddPerson_Apply", "wait (11) Wim Worker", "tap Work_AddFavourites", "wait (12) Pia Picker");
        var rows = await Rows(app, Assert.Single(await Orders(app)));
        // The team row maps to "" so it sorts first, ahead of the two worker ids.
        Assert.Equal(["", "-WorkerPerson0000011", "-WorkerPerson0000012"], rows.Select(r => r.IsTeam ? "" : r.PersonId).Order());
        // Once the favourites are added, the button to add them is no longer shown.
        Assert.DoesNotContain("Work_AddFavourites", app.Screen);
    }

    [Fact]
    public async Task Start_with_a_pause_then_lunch_stores_the_breaks_and_the_statistics()
    {
        using var app = MyWork();
        NewOrder(app);
        app.Run("tap North field", "wait Work_AddFavourites", "tap Work_AddFavourites", "wait Pia Picker", "tap Work_Start", "wait Work_Pause", "tap Work_Pause", "wait Resume work");
        var order = Assert.Single(await Orders(app));
        Assert.True(order.Started > TimeSpan.Zero && order.Breaks.Single().IsActive);
        // The pause is stored as one active break spanning 15 minutes, within 0.1.
        Assert.Equal(15, (order.Breaks[0].End - order.Breaks[0].Start).TotalMinutes, 0.1);
        app.Run("tap Resume work", "wait Work_Lunch", "tap Work_Lunch", "wait Resume work");
        order = Assert.Single(await Orders(app));
        // Lunch adds a second break of 30 minutes, and resuming has closed the first break.
        Assert.Equal(30, (order.Breaks[1].End - order.Breaks[1].Start).TotalMinutes, 0.1);
        Assert.False(order.Breaks[0].IsActive);
        Assert.Equal(1, order.Statistics.PersonCount);
    }

    [Fact]
    public async Task Finishing_moves_the_active_worker_and_stores_the_feedback_with_a_comma_waste_and_statistics()
    {
        using var app = MyWork();
        NewOrder(app);
        // The first order is started with Pia on it and closed. A second order on the same sector
        // follows, and that one is finished.
        app.Run("tap North field", "wait Work_AddFavourites", "tap Work_AddFavourites", "wait Pia Picker", "tap Work_Start", "wait Work_Pause", "tap Close");
        NewOrder(app, "New");
        // On the custom keyboard, the waste is typed as 2 , 5, which the check below reads as 2.5.
        app.Run("tap North field", "wait Work_Finish", "tap Work_Finish", "wait Dialog_Yes_Button", "tap Dialog_Yes_Button", "wait itemPicker",
            "pick itemPicker N1 - Tray 5 kg", "wait FinishWorkFeedback_Amount", "tap FinishWorkFeedback_Amount", "tap 2", "tap ,", "tap 5",
            "tap Custom_Keyboard_Button_Ok", "check radioGood", "type txtRemarks wet rows", "tap FinishWorkFeedback_Apply");
        // Waits until the finish has stored a closed order.
        var orders = await Orders(app, o => o.Any(o => !o.Open));
        app.Run("tap Show finished work");
        // Two order cards split the screen into 3 parts.
        for (var i = 0; i < 100 && app.Screen.Split("#WorkOrderReadView").Length != 3; i++) await Task.Delay(100); // the list reloads in the background
        Assert.Equal(3, app.Screen.Split("#WorkOrderReadView").Length);
        var done = Assert.Single(orders, o => !o.Open);
        Assert.Equal((2.5, ScaleScore.Good, "wet rows"), (done.SectorFeedback.AmountOfWaste, done.SectorFeedback.Quality, done.SectorFeedback.Remarks));
        Assert.True(done.Stopped >= done.Started);
        // The finished order counts one person and 0.25 hours worked, and its registrations are
        // flagged as bad.
        Assert.Equal((1, 0.25, true), (done.Statistics.PersonCount, done.Statistics.HoursWorked, done.Statistics.HasBadRegistrations));
        var next = Assert.Single(orders, o => o.Open);
        Assert.True(next.Started > TimeSpan.Zero);
        // The still-open order has been started and carries Pia's row, not ended, so the active
        // worker moved there.
        Assert.Contains(await Rows(app, next), r => r.PersonId == "-WorkerPerson0000012" && !r.Ended);
    }

    [Fact]
    public async Task An_earlier_day_left_unfinished_is_warned_about_and_its_never_started_order_is_deleted_on_finish()
    {
        using var app = MyWork();
        // The order is made on yesterday's date.
        app.Run("tap Date_Previous", "wait newWorkButton");
        NewOrder(app);
        // Going forward to today warns with yesterday's date, written as dd-MM-yyyy.
        Assert.Contains(DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy"), app.Run("tap Date_Next", "wait Work not finished"));
        // The finish time is set to 16:00. After that, no active work is left because the order
        // that was never started is deleted.
        app.Run("tap Ok", "tap Date_Previous", "wait kg/h", "tap North field", "wait Work_Finish", "tap Work_Finish", "wait Dialog_Yes_Button", "tap Dialog_Yes_Button",
            "wait itemPicker", "time itemPicker 16:00", "tap Ok", "wait newWorkButton");
        Assert.Empty((await app.Get<WorkOrderHandler>().GetMyActiveWork()).Response);
    }

    [Fact]
    public async Task My_order_changed_by_another_user_on_a_second_device_is_told_on_my_work_after_the_timed_sync()
    {
        using var app = MyWork();
        NewOrder(app);
        var id = Assert.Single(await Orders(app)).Id;
        // A second device signs in on the same cloud with an office account.
        using var office = await new Device(app.Cloud).SignIn("office@demofarm.example", "office1234");
        var sync = office.Get<Business.SynchronizationEngine>();
        WorkOrder? order = null;
        // Syncs the office device up to 50 times, 200 ms apart, until it has the order.
        for (var i = 0; i < 50 && order == null; i++, await Task.Delay(200))
        {
            await sync.StartDefaultSync(_ => { });
            order = (await office.Get<WorkOrderHandler>().Get(id)).Response;
        }
        // Sets the start to 07:00, saves it and pushes it to the cloud.
        order!.Started = new TimeSpan(7, 0, 0);
        await office.Get<WorkOrderHandler>().Save(order);
        await sync.StartDefaultSync(_ => { });

        // No sync tap on My work: only the one-minute background timer brings the change (looked for up to 90 s).
        var told = "";
        // Each Run() adds the app's latest output until the toast shows up or 90 seconds pass.
        for (var clock = Stopwatch.StartNew(); clock.Elapsed < TimeSpan.FromSeconds(90) && !told.Contains("[toast] Work changes");) told += app.Run();
        Assert.Contains("[toast] Work changes", told);
        Assert.Equal(new TimeSpan(7, 0, 0), Assert.Single(await Orders(app)).Started);
    }

    [Fact]
    public void The_sort_preference_is_stored_and_read_back()
    {
        using var app = MyWork();
        // The sort sheet starts with number selected.
        Assert.Contains("#number (o)", app.Run("tap Sort by", "wait Number"));
        app.Run("check name", "back");
        Assert.Contains("#name (o)", app.Run("tap Sort by", "wait Number"));
        // The choice is stored under SortWorkersBy; "Number" is only the default passed to the
        // read.
        Assert.Equal("Name", app.Get<Business.Interfaces.IDevicePreferenceHandler>().Get("SortWorkersBy", "Number"));
    }

    [Fact]
    public async Task An_order_whose_sector_or_leader_account_is_gone_still_gets_its_row_and_a_worker_keeps_its_options_binding()
    {
        using var app = MyWork();
        NewOrder(app);
        // This order refers to a sector id that was never saved.
        var gone = new WorkOrder { Date = DateTime.Today, Open = true, AssignedLeaderId = app.Get<ApplicationViewState>().CurrentUser.Id, SectorId = "-GoneSector", BoxId = "-FruitBox0000000001" };
        await app.Get<WorkOrderHandler>().Save(gone);
        app.Run("tap Work_Refresh");
        // Waits for two order cards: the new one and the one with the missing sector.
        for (var i = 0; i < 100 && app.Screen.Split("#WorkOrderReadView").Length < 3; i++) await Task.Delay(100);
        Assert.Equal(3, app.Screen.Split("#WorkOrderReadView").Length);

        // View models are read on the UI thread.
        var list = app.Phone.Ui.Invoke(() => (MyWorkPageViewModel)Shell.Current.CurrentPage.BindingContext);
        app.Run("tap North field", "wait Work_AddFavourites", "tap Work_AddFavourites", "wait Pia Picker");
        var details = app.Phone.Ui.Invoke(() => (MyWorkPageDetailsViewModel)list.ActivePopup.BindingContext);
        // Even with the leader account also missing, both the list and the details still build a
        // view model for the order.
        gone.AssignedLeaderId = "-GoneAccount";
        Assert.NotNull(await list.BuildViewModel(gone));
        Assert.NotNull(await details.BuildViewModel(gone));

        // The options popup once opened and closed; the card's button still follows CanOpenOptions.
        app.Run("tap Work_Picker_Options", "wait buttonFavourite", "tap buttonFavourite", "wait Pia Picker");
        // Turning CanOpenOptions off on every person row must disable both options buttons, the
        // team row's and Pia's.
        app.Phone.Ui.Invoke(() => { foreach (var row in details.Persons) row.CanOpenOptions.Value = false; return 0; });
        var buttons = app.Screen.Split('\n').Where(l => l.Contains("#Work_Picker_Options")).ToList();
        Assert.Equal(2, buttons.Count);
        Assert.All(buttons, b => Assert.EndsWith("(disabled)", b.TrimEnd()));
    }
}
