/*
 * Builds its own data for each test, then checks picked amounts and worker actions on the details
 * page of a work order. Team saves one location and one crate, then one sector named T1, T2 and so
 * on with an open order for each count. It adds Ana to the first order only and opens T1's
 * details. Amounts are entered on the on-screen keypad, and the results are checked through the
 * stored order statistics and person rows. These are updated in the background, so some checks
 * poll first.
 */
using FarmManagement.Business.Data;
using FarmManagement.Models;
using FarmManagement.Models.Core;

namespace FarmManagement.Tests;

/// <summary>Registering picked amounts and the actions on a worker, from the work order's details as the Fruit app shows them.</summary>
[Collection("Cloud")]
public class WorkerActionTests
{
    /// <summary>
    /// orderCount sets how many sectors and open orders are made, all dated today and led by the
    /// signed-in user. The caller disposes the returned harness.
    /// </summary>
    private static async Task<(AppHarness app, WorkOrder[] orders, string personId)> Team(RegistrationType type, int orderCount = 1)
    {
        var app = new AppHarness("fruit");
        app.SignIn();
        var location = new HarvestLocation { Name = "Test field" };
        await app.Get<HarvestLocationHandler>().Save(location);
        // With this Amount, the test below expects 4 crates to give a TotalKg of 20.
        var box = new BoxType { Name = "Crate", Amount = 5000 };
        await app.Get<BoxHandler>().Save(box);
        var orders = new List<WorkOrder>();
        for (var i = 1; i <= orderCount; i++)
        {
            var sector = new HarvestSector { Name = "T" + i, LocationId = location.Id };
            await app.Get<HarvestSectorHandler>().Save(sector);
            var order = new WorkOrder { Date = DateTime.Today, SectorId = sector.Id, BoxId = box.Id, RegistrationType = type, Open = true, AssignedLeaderId = app.Get<ApplicationViewState>().CurrentUser.Id };
            await app.Get<WorkOrderHandler>().Save(order);
            orders.Add(order);
        }
        var person = new Person { FirstName = "Ana", LastName = "Picker", EmployeeNumber = 21 };
        await app.Get<PersonDataHandler>().Save(person);
        await app.Get<WorkOrderPersonHandler>().AddToWorkOrder(person, orders[0].Id, true);
        app.Run("tap tabWork", "wait T1", "tap T1", "wait Ana Picker");
        return (app, orders.ToArray(), person.Id);
    }

    /// <summary>
    /// Reads the stored order again, so its statistics reflect what has been saved so far.
    /// </summary>
    private static async Task<double?> TotalKg(AppHarness app, WorkOrder order) =>
        (await app.Get<WorkOrderHandler>().Get(order.Id)).Response.Statistics.TotalKg;

    [Fact]
    public async Task Boxes_registered_for_a_worker_count_as_kilograms_in_the_statistics()
    {
        var (app, orders, _) = await Team(RegistrationType.Amount);
        using var _app = app;
        // Submit stays disabled with nothing typed, and still after "4" followed by a trailing
        // comma.
        Assert.Contains("disabled", app.Run("tap Ana Picker", "wait Registration_Submit", "tap Registration_Submit"));
        Assert.Contains("disabled", app.Run("tap 4", "tap ,"));
        // Submitting registers 4 crates for Ana.
        app.Run("tap Registration_Submit", "wait Work_Picker_Amount \"4\"");
        Assert.Equal(20, await TotalKg(app, orders[0]));
        // Waits for the page's own statistics to show 20 before closing.
        app.Run("wait \"20\"", "tap Close"); // the page's statistics follow in the background
    }

    [Fact]
    public async Task Moving_a_worker_ends_the_row_here_and_starts_one_in_the_other_order()
    {
        var (app, orders, personId) = await Team(RegistrationType.Kilogram, 2);
        using var _app = app;
        // Moves Ana to T2 from the options menu, then confirms.
        app.Run("tap Work_Picker_Options", "tap Change sector", "wait itemPicker", "pick itemPicker T2", "tap Dialog_Yes_Button", "tap Close");
        var rows = app.Get<WorkOrderPersonHandler>();
        // Polls up to about 10 s until T2 has a row and every row on T1 is ended.
        for (var i = 0; i < 100 && !((await rows.GetByWorkOrder(orders[1].Id)).Response.Any() && (await rows.GetByWorkOrder(orders[0].Id)).Response.All(r => r.Ended)); i++)
            await Task.Delay(100); // the move ends in the background
        Assert.True(Assert.Single((await rows.GetByWorkOrder(orders[0].Id)).Response).Ended);
        var moved = Assert.Single((await rows.GetByWorkOrder(orders[1].Id)).Response);
        Assert.True(moved.PersonId == personId && moved.Start > TimeSpan.Zero && !moved.Ended);
    }

    [Fact]
    public async Task Deleting_a_registration_in_the_worker_details_lowers_the_total()
    {
        var (app, orders, _) = await Team(RegistrationType.Kilogram);
        using var _app = app;
        // Registers 3,5 and then 2, for a running total of 5.5.
        app.Run("tap Ana Picker", "tap 3", "tap ,", "tap 5", "tap Registration_Submit", "wait Work_Picker_Amount \"3.5\"");
        app.Run("tap Ana Picker", "tap 2", "tap Registration_Submit", "wait Work_Picker_Amount \"5.5\"");
        Assert.Equal(5.5, await TotalKg(app, orders[0]));
        // The first edit button opens a registration, which is then deleted. The total drops from
        // 5.5 to 2, so the deleted one is the 3.5 registration.
        app.Run("tap Work_Picker_Options", "tap Details", "wait WorkRegistration_Edit", "tap WorkRegistration_Edit", "tap buttonDelete", "tap Close", "wait Work_Picker_Options", "tap Close");
        for (var i = 0; i < 100 && await TotalKg(app, orders[0]) != 2; i++) await Task.Delay(100); // the statistics follow in the background
        Assert.Equal(2, await TotalKg(app, orders[0]));
    }

    [Fact]
    public async Task Worker_details_list_new_registrations_but_not_the_one_moved_to_another_order()
    {
        var (app, _, _) = await Team(RegistrationType.Kilogram, 2);
        using var _app = app;
        app.Run("tap Ana Picker", "tap 3", "tap Registration_Submit", "wait Work_Picker_Amount \"3\"");
        // Selects the registration of 3 and moves it to T2.
        app.Run("tap Work_Picker_Options", "tap Details", "wait WorkRegistration_Edit", "check WorkRegistration_Select", "tap Move sector", "wait itemPicker", "pick itemPicker T2");
        // Registers 7 and then 8 from the details popup.
        foreach (var key in new[] { "7", "8" })
            app.Run("tap Register", "wait Apply", $"tap {key}", "tap Apply", $"wait \"{key}\"");
        // Keeps only the text after the last details popup header, so the rest of the page is not
        // counted.
        var screen = app.Screen.Split("popup ViewWorkOrderPersonRegistrationsPopup")[^1];
        // Only the two new registrations are listed, and the moved 3 is gone.
        Assert.Equal(2, screen.Split("WorkRegistration_Edit").Length - 1);
        Assert.DoesNotContain("\"3\"", screen);
    }
}
