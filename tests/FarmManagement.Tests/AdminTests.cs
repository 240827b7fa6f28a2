/*
 * Tests of Fruit app popups, view models and helpers that no page opens. Each test builds an
 * AppHarness (or a Device, with a Cloud in the last test), stores records through the data
 * handlers, and shows a popup on the phone's UI thread through IPopupHandler. The popup's
 * ShowAsync task is taken out of Ui.Invoke unawaited, then driven with app.Run commands ("wait",
 * "tap", "pick"), and awaited only after the closing tap. The checks then read the screen text,
 * the view model or what the handlers load back. The xUnit collection "Cloud" keeps these tests
 * from running in parallel with the others in that collection.
 */
using Firebase.Auth;
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Helpers;
using FarmManagement.Core;
using FarmManagement.FruitApp.ViewModels.EditWork;
using FarmManagement.Models;
using FarmManagement.Views.PopUps;
using FarmManagement.Views.PopUps.Work;

namespace FarmManagement.Tests;

/// <summary>The Fruit app's parts that no page opens: shown or called as the program shows its other popups.</summary>
[Collection("Cloud")]
public class AdminTests
{
    /// <summary>
    /// These are the 08:00 and 12:00 bounds, a four-hour span, used for orders and worker rows
    /// alike.
    /// </summary>
    private static readonly TimeSpan Eight = TimeSpan.FromHours(8), Noon = TimeSpan.FromHours(12);

    /// <summary>Stores a location and one sector in it.</summary>
    private static async Task<HarvestSector> Sector(AppHarness app, string field = "Test field", string name = "T7")
    {
        var location = new HarvestLocation { Name = field };
        await app.Get<HarvestLocationHandler>().Save(location);
        // The location is saved and awaited first, because the sector is linked through
        // location.Id, which is read only after that save.
        var sector = new HarvestSector { Name = name, LocationId = location.Id };
        await app.Get<HarvestSectorHandler>().Save(sector);
        return sector;
    }

    [Fact]
    public async Task New_work_order_popup_saves_an_order_for_the_chosen_team_leader()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        var sector = await Sector(app);
        // The cycle carries the same crop and variety ids the popup is given below, and it starts
        // seven days before today, so the sector has a cycle of the chosen crop.
        await app.Get<CropCycleHandler>().Save(new CropCycle { SectorId = sector.Id, CropId = "c1", CropVarietyId = "v1", StartDate = DateTime.Today.AddDays(-7) });

        // Ui.Invoke hands back the ShowAsync task unawaited. It is awaited only after the commands
        // below have filled the popup and tapped Save.
        var shown = app.Phone.Ui.Invoke(() =>
        {
            var popup = app.Get<IPopupHandler>().CreatePopup<NewWorkOrderPopup>();
            (popup.CropId, popup.CropVarietyId) = ("c1", "v1");
            return popup.ShowAsync<WorkOrder>();
        });
        // Tapping Save before any pick must report the button as disabled, so an empty form is
        // never saved.
        Assert.Contains("disabled", app.Run("wait NewWork_SectorPicker", "tap Save"));
        // The location is picked before the sector, because the sector picker is waited on and
        // filled only after the location has been chosen.
        app.Run("pick newWork_LocationPicker Test field", "pick NewWork_SectorPicker T7", "pick NewWork_TeamPicker Ada", "pick NewWork_RegisterTypePicker kilogram", "tap Save");

        var order = await shown;
        var stored = (await app.Get<WorkOrderHandler>().Get(order.Id)).Response;
        // Picking Ada must store both of the leader ids given here, together with the picked
        // sector and the kilogram registration type.
        Assert.Equal(("-AdminAccount0000001", "-AdminPerson00000001", sector.Id, RegistrationType.Kilogram),
            (stored.AssignedLeaderId, stored.AssignedLeaderPersonId, stored.SectorId, stored.RegistrationType));
        // The order must get at least one worker row marked IsTeam, so the chosen team is stored
        // along with the order.
        Assert.Contains((await app.Get<WorkOrderPersonHandler>().GetByWorkOrder(order.Id)).Response, w => w.IsTeam);
    }

    [Fact]
    public async Task Work_order_details_popup_deletes_a_worker_into_its_edit_result()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        // The order runs from 08:00 to 12:00, and each worker row below copies that span and the
        // order's date.
        var order = new WorkOrder { Date = DateTime.Today, Started = Eight, Stopped = Noon, RegistrationType = RegistrationType.Kilogram };
        await app.Get<WorkOrderHandler>().Save(order);
        foreach (var name in new[] { "Ana", "Rui" })
        {
            var person = new Person { FirstName = name, LastName = "Picker" };
            await app.Get<PersonDataHandler>().Save(person);
            await app.Get<WorkOrderPersonHandler>().Save(new PersonWorkOrder { PersonId = person.Id, WorkOrderId = order.Id, Date = order.Date, Start = Eight, End = Noon });
        }
        // The nested initializer sets Item on the EditItem that WorkOrderEditResult already holds,
        // so EditItem must not be null there.
        var edit = new WorkOrderEditResult { EditItem = { Item = order }, Leader = "Ada", Sector = "T7" };

        // The model is assigned inside the Invoke lambda and stays null until that lambda has run
        // on the UI thread.
        ViewWorkOrderDetailsPopupViewModel model = null!;
        var shown = app.Phone.Ui.Invoke(() =>
        {
            var popup = app.Get<IPopupHandler>().CreatePopup<ViewWorkOrderDetailsPopup>();
            popup.SetInfo(edit);
            model = (ViewWorkOrderDetailsPopupViewModel)popup.BindingContext;
            return popup.ShowAsync<bool>();
        });
        app.Run("wait Rui Picker");
        // Delete is called on the view model directly, but still on the UI thread, and it only
        // opens the confirmation that the next line answers.
        app.Phone.Ui.Invoke(() => model.Delete(model.Workers.Single(w => w.Name == "Rui Picker")));
        app.Run("wait Delete Rui Picker?", "tap Dialog_Yes_Button");
        // The list is polled at most 100 times, 100 ms apart, which gives it about ten seconds to
        // drop the row.
        for (var i = 0; i < 100 && app.Screen.Contains("Rui Picker"); i++) await Task.Delay(100); // the list reloads in the background
        Assert.DoesNotContain("Rui Picker", app.Screen);
        app.Run("tap Save and close");

        Assert.True(await shown);
        var deleted = Assert.Single(edit.EditpersonWorks);
        Assert.True(deleted.IsEdited && deleted.Item.IsDeleted);
        Assert.Equal("Rui Picker", (await app.Get<PersonDataHandler>().Get(deleted.Item.PersonId)).Response.Name);
    }

    [Fact]
    public async Task New_work_order_popup_saves_for_a_passed_team_leader_in_the_location_picked_last()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        var sectors = new List<HarvestSector>();
        // Each of the two fields gets one sector with its own crop c1 cycle, so both locations
        // offer a sector for the popup's crop.
        foreach (var (field, name) in new[] { ("Test field", "T7"), ("Other field", "T8") })
        {
            sectors.Add(await Sector(app, field, name));
            await app.Get<CropCycleHandler>().Save(new CropCycle { SectorId = sectors[^1].Id, CropId = "c1", CropVarietyId = "v1", StartDate = DateTime.Today.AddDays(-7) });
        }

        NewWorkOrderPopupViewModel model = null!;
        var shown = app.Phone.Ui.Invoke(() =>
        {
            var popup = app.Get<IPopupHandler>().CreatePopup<NewWorkOrderPopup>();
            (popup.CropId, popup.CropVarietyId, popup.TeamLeaderId) = ("c1", "v1", "-AdminAccount0000001");
            model = (NewWorkOrderPopupViewModel)popup.BindingContext;
            return popup.ShowAsync<WorkOrder>();
        });
        // The test waits for "Other field" so that both locations are listed before either one is
        // selected.
        app.Run("wait Other field");
        // The second pick comes before the first pick's sectors are loaded.
        app.Phone.Ui.Invoke(() => model.SelectedLocation = model.Locations.Single(l => l.Name == "Test field"));
        // The later selection must win: only T8 is waited for and picked, even though T7's load
        // started first.
        app.Phone.Ui.Invoke(() => model.SelectedLocation = model.Locations.Single(l => l.Name == "Other field"));
        app.Run("wait [T8]", "pick NewWork_SectorPicker T8");
        // T7 must not appear afterward, which means the first location's sector list never
        // overwrote the second one.
        Assert.DoesNotContain("T7", app.Screen);
        // The reply to "tap Save" must not show the button as disabled, since the leader came in
        // through TeamLeaderId.
        Assert.DoesNotContain("? disabled", app.Run("tap Save"));

        var order = await shown;
        var stored = (await app.Get<WorkOrderHandler>().Get(order.Id)).Response;
        // The order is stored for sectors[1], which is T8 in "Other field".
        Assert.Equal(("-AdminAccount0000001", sectors[1].Id), (stored.AssignedLeaderId, stored.SectorId));
    }

    [Fact]
    public async Task Work_order_options_shift_a_night_start_and_end_both_by_twelve_hours()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        // The order starts at 05:00 and stops at 05:30, both times that the popup asks about as
        // night times.
        var order = new WorkOrder { Date = DateTime.Today, Started = TimeSpan.FromHours(5), Stopped = TimeSpan.FromHours(5.5) };
        var shown = app.Phone.Ui.Invoke(() =>
        {
            var popup = app.Get<IPopupHandler>().CreatePopup<WorkOrderConfigurationPopup>();
            popup.SetInfo(order, "T7");
            return popup.ShowAsync<bool?>();
        });
        // Each of the two night prompts is confirmed with Yes, one for the start and one for the
        // end.
        app.Run("wait T7", "tap Save", "wait starts at night", "tap Dialog_Yes_Button", "wait ends at night", "tap Dialog_Yes_Button");

        Assert.True(await shown);
        // Twelve hours are added to both times: 5 + 12 = 17 and 5.5 + 12 = 17.5, so the half-hour
        // length is kept.
        Assert.Equal((TimeSpan.FromHours(17), TimeSpan.FromHours(17.5)), (order.Started, order.Stopped));
    }

    [Fact]
    public async Task Work_order_details_options_of_an_open_order_keep_ended_workers_and_no_skipped_row_is_listed()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        // No Stopped value is set, so the order is still open.
        var order = new WorkOrder { Date = DateTime.Today, Started = Eight, RegistrationType = RegistrationType.Kilogram };
        await app.Get<WorkOrderHandler>().Save(order);
        var edit = new WorkOrderEditResult { EditItem = { Item = order }, Leader = "Ada", Sector = "T7" };
        // Ana starts at 08:00. Eva's row starts at zero and ends at 12:00, and is also put into
        // the edit list.
        foreach (var (name, start) in new[] { ("Ana", Eight), ("Eva", TimeSpan.Zero) })
        {
            var person = new Person { FirstName = name, LastName = "Picker" };
            await app.Get<PersonDataHandler>().Save(person);
            var row = new PersonWorkOrder { PersonId = person.Id, WorkOrderId = order.Id, Date = order.Date, Start = start, End = Noon };
            await app.Get<WorkOrderPersonHandler>().Save(row);
            if (start == TimeSpan.Zero) edit.EditpersonWorks.Add(new() { IsEdited = true, Item = row }); // ended with no start: the list skips it
        }

        ViewWorkOrderDetailsPopupViewModel model = null!;
        app.Phone.Ui.Invoke(() =>
        {
            var popup = app.Get<IPopupHandler>().CreatePopup<ViewWorkOrderDetailsPopup>();
            popup.SetInfo(edit);
            model = (ViewWorkOrderDetailsPopupViewModel)popup.BindingContext;
            return popup.ShowAsync<bool>();
        });
        app.Run("wait Ana Picker");
        // Eva's row must not be listed.
        Assert.DoesNotContain("Eva Picker", app.Screen);
        // ShowWorkOrderOptions runs on the UI thread, and its task is awaited only after the
        // options popup has been saved.
        var options = app.Phone.Ui.Invoke(model.ShowWorkOrderOptions);
        app.Run("wait Breaks", "tap Save");
        // Saving the options of an open order must not raise the work-times mismatch message.
        Assert.DoesNotContain("Work times do not match", app.Screen);
        await options;
        // Ana keeps her 12:00 end.
        Assert.Equal(Noon, model.Workers.Single(w => w.Name == "Ana Picker").PersonWorkOrder.End);
        // No new edit entry is added, so only Eva's row remains.
        Assert.Single(edit.EditpersonWorks);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task New_order_popup_from_an_order_whose_crop_or_sector_is_not_loaded_still_takes_its_registration_type(bool cropMissing)
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        var sector = await Sector(app);
        var crop = new CropType { Name = "Kiwi", CropVarieties = [new CropVariety { Id = "v1", Name = "Hayward" }] };
        await app.Get<CropHandler>().Save(crop);
        // When cropMissing is true, the cycle points at crop id c1, which is not stored. When it
        // is false, the cycle uses the stored Kiwi crop instead.
        var cycle = new CropCycle { SectorId = sector.Id, CropId = cropMissing ? "c1" : crop.Id, CropVarietyId = "v1", StartDate = DateTime.Today.AddDays(-7) };
        await app.Get<CropCycleHandler>().Save(cycle);
        // The order's sector is the stored one only when the crop is missing, so each case has
        // exactly one reference that does not load.
        var order = new WorkOrder { Date = DateTime.Today, RegistrationType = RegistrationType.Kilogram, CropCycleId = cycle.Id, SectorId = cropMissing ? sector.Id : "-NoSuchSector" };

        app.Phone.Ui.Invoke(() =>
        {
            var popup = app.Get<IPopupHandler>().CreatePopup<EmergencyNewWorkOrderPopup>();
            popup.SetInitialValues(order);
            return popup.ShowAsync<bool>();
        });
        // In both cases the registration type picker must show the order's kilogram type.
        app.Run("wait NewWork_RegisterTypePicker \"kilogram\"");
    }

    [Fact]
    public async Task Member_searches_typed_during_the_first_fetch_list_each_person_once()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        var model = app.Get<AddTeamMemberPopUpViewModel>();
        // Both searches are started back to back, so the second one begins during the first fetch.
        app.Phone.Ui.Invoke(() => { model.Search("", false, true); model.Search("i", false, true); return 0; });
        // The test polls at most 100 times, 100 ms apart, until the model is loaded and lists at
        // least one person.
        for (var i = 0; i < 100 && !(model.IsLoaded && model.Persons.Any()); i++) await Task.Delay(100);
        await app.Get<PersonDataHandler>().Get(false); // after the second search's fetch
        app.Run();
        // No person id may appear twice in Persons.
        Assert.Equal(model.Persons.Count, model.Persons.DistinctBy(p => p.Item.Id).Count());
        // FilteredPersons must not hold the same entry twice.
        Assert.Equal(model.FilteredPersons.Count, model.FilteredPersons.Distinct().Count());
    }

    [Fact]
    public async Task Registrations_of_a_day_are_exported_to_a_workbook()
    {
        using var device = new Device();
        var location = new HarvestLocation { Name = "Test field" };
        await device.Get<HarvestLocationHandler>().Save(location);
        var sector = new HarvestSector { Name = "T7", LocationId = location.Id };
        await device.Get<HarvestSectorHandler>().Save(sector);
        var box = new BoxType { Name = "crate", Amount = 500 };
        await device.Get<BoxHandler>().Save(box);
        var person = new Person { FirstName = "Ana", LastName = "Picker" };
        await device.Get<PersonDataHandler>().Save(person);
        var day = new DateTime(2025, 6, 3);
        // Two registrations fall on the chosen day (10 by amount and 3 by kilogram) and a third
        // falls on the next day, which the date query must leave out.
        foreach (var (date, type, amount) in new[] { (day, RegistrationType.Amount, 10.0), (day, RegistrationType.Kilogram, 3.0), (day.AddDays(1), RegistrationType.Kilogram, 9.0) })
            await device.Get<WorkOrderRegistrationHandler>().Save(new Registration { Date = date, RegistrationType = type, Amount = amount, BoxId = box.Id, SectorId = sector.Id, PersonId = person.Id });

        var formatter = device.Get<RegistrationExportFormatter>();
        var lines = new List<string[]>();
        foreach (var registration in (await device.Get<WorkOrderRegistrationHandler>().GetWithDate(day)).Response)
            lines.Add((await formatter.Format(registration)).Trim('"').Split("\", \""));
        var headers = formatter.Header().Split(',', StringSplitOptions.TrimEntries);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        // There is one column per header, and the column at index i reads field i of each line;
        // each lambda captures its own i from Select.
        File.WriteAllBytes(file, device.Get<ISheetGenerator>().Generate(headers, headers.Select((_, i) => (Func<string[], string>)(l => l[i])).ToList(), lines));

        var reader = device.Get<ISheetReader>();
        reader.OpenSheet(file, skipHeader: true);
        var rows = new List<string>();
        while (reader.ReadRow() is { } row)
            rows.Add(string.Join("|", row.Select(c => c.Item2).Skip(5)));
        reader.CloseSheet();
        File.Delete(file);
        // The amount registration of 10 comes out as 5.00 and the kilogram one of 3 as 3.00.
        // OrderDescending makes the check independent of the sheet's row order.
        Assert.Equal(["5.00|T7|Test field|Ana Picker", "3.00|T7|Test field|Ana Picker"], rows.OrderDescending());
    }

    [Fact]
    public async Task Registration_of_a_removed_sector_is_exported_with_no_boxes_or_persons_stored()
    {
        using var device = new Device();
        var location = new HarvestLocation { Name = "Test field" };
        await device.Get<HarvestLocationHandler>().Save(location);
        await device.Get<HarvestSectorHandler>().Save(new HarvestSector { Name = "T7", LocationId = location.Id });

        // Neither the sector id "removed" nor the person id "p9" is stored, and no box is set.
        var line = await device.Get<RegistrationExportFormatter>().Format(new Registration { RegistrationType = RegistrationType.Kilogram, Amount = 3, SectorId = "removed", PersonId = "p9" });

        // The sector id is written as it is, the box fields stay empty, the amount is 3.00, and
        // the missing person becomes deleted(p9).
        Assert.EndsWith("\"removed\", \"\", \"3.00\", \"\", \"\", \"deleted(p9)\"", line);
    }

    [Fact]
    public async Task Created_account_is_a_sign_in_known_by_its_email()
    {
        using var cloud = new Cloud();
        // Device uses the given cloud and is signed in before the person is saved.
        using var device = await new Device(cloud).SignIn();
        var person = new Person { FirstName = "Nina", LastName = "New", Email = "nina@demofarm.example" };
        await device.Get<PersonDataHandler>().Save(person);

        // CreateAccount responds with the new sign-in's id, which is looked up below.
        var created = await device.Get<AuthenticationEngine>().CreateAccount(person);

        // The account found by that sign-in id must link back to the saved person.
        Assert.Equal(person.Id, (await device.Get<AccountDataHandler>().GetByAuthId(created.Response)).Response.PersonId);
        var login = (await device.Get<AuthenticationEngine>().Login("nina@demofarm.example", "a guess")).Response;
        // A wrong password gives WrongPassword rather than an unknown-email error, so the new
        // email is known to sign-in.
        Assert.Equal(AuthErrorReason.WrongPassword, Assert.IsType<FirebaseAuthException>(login.Exception).Reason);
    }
}
