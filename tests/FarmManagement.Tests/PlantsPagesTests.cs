/*
 * Each test starts the Plants app in-process through AppHarness, signs in to the seeded tenant and
 * waits for the first sync. It then drives the pages with typed commands and checks the results
 * both through the handlers and in the rendered screen text. The Add and Plant helpers build the
 * command lists that open a tab's add row and save a planting, so later tests can start from stock
 * that already exists.
 */
using FarmManagement.Business.Data.Plants;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;
using FarmManagement.Plants.Views.Pages;
using Microsoft.Maui.Controls;

namespace FarmManagement.Tests;

/// <summary>The Plants app's planting, selection, amount calculator and shipping pages on the seeded tenant.</summary>
[Collection("Cloud")]
public class PlantsPagesTests
{
    /// <summary>
    /// The wait is at most 300 steps of 100 ms, which is 30 s, until the session records a
    /// completed sync.
    /// </summary>
    private static AppHarness SignedIn()
    {
        var app = new AppHarness("plants");
        app.SignIn();
        for (var i = 0; i < 300 && app.Get<ApplicationViewState>().Session.DataSychronizedTime == DateTime.MinValue; i++)
            Thread.Sleep(100); // the home page's first sync brings the seeded sources, sectors, trays and pallet
        return app;
    }

    /// <summary>Opens a tab and waits until its page has begun to load (it shows the active date) and its add row lists the sources.</summary>
    private static string[] Add(string tab) => [$"tap {tab}", $"wait {DateTime.Today:dd-MM-yyyy}", "tap +", "wait Mother block 1"];

    /// <summary>
    /// Waiting for the signed-in user's name shows that the saved row has appeared in the list.
    /// </summary>
    private static string[] Plant(string amount) =>
        [.. Add("Planting"), "pick Plant_src Mother block 1", $"type Plant_amount {amount}", "pick Plant_sector Planting 2", "tap Save", "wait Ada Admin"];

    /// <summary>
    /// The helper reads the stock actions of one type for the app's active date.
    /// </summary>
    private static async Task<List<StockAction>> Actions(AppHarness app, StockType type) =>
        (await app.Get<StockActionHandler>().GetForActiveDate(type)).Response.ToList();

    [Fact]
    public async Task A_saved_planting_row_is_a_stock_action_of_its_sector_and_amount()
    {
        using var app = SignedIn();
        app.Run(Plant("120"));

        var action = Assert.Single(await Actions(app, StockType.Plant));
        // The action points at the picked sector and source and carries the amount that was typed.
        Assert.Equal(("-PlantSector0000002", 120, "-PlantSource00000001"), (action.ReferenceId, action.Amount, action.PlantSourceId));
    }

    [Fact]
    public async Task Storing_more_than_is_available_is_saved_and_leaves_the_source_below_zero()
    {
        using var app = SignedIn();
        app.Run(Plant("100"));
        // Selection waits until the source shows the 100 that was planted, then stores 150, more
        // than is available.
        app.Run([.. Add("Selection"), "pick Plant_src Mother block 1", "wait \"100\"", "type Plant_amount 150", "tap Save", "wait - Mother block 1"]);

        Assert.Equal(150, Assert.Single(await Actions(app, StockType.Sprout)).Amount);
        // A new row for the same source shows what is left: 100 − 150 = −50.
        app.Run("tap +", "pick Plant_src Mother block 1", "wait \"-50\"");
        Assert.Contains("Label \"-50\"", app.Screen);
    }

    [Fact]
    public void A_selection_row_names_who_stored_the_plants()
    {
        using var app = SignedIn();
        app.Run(Plant("100"));
        app.Run([.. Add("Selection"), "pick Plant_src Mother block 1", "type Plant_amount 40", "tap Save", "wait - Mother block 1"]);

        // The saved selection row shows the name of the user who is signed in.
        Assert.Contains("Label \"Ada Admin\"", app.Screen);
    }

    [Fact]
    public void The_calculator_gives_the_trays_times_their_count()
    {
        using var app = SignedIn();
        app.Run([.. Add("Planting"), "tap openCalculatorButton", "pick Tray Tray 54", "type Plant_tray_amount 3", "tap Apply"]);

        // The amount becomes 162, which is 54 × 3 for the three trays picked.
        Assert.Contains("#Plant_amount \"162\"", app.Screen);
    }

    [Fact]
    public async Task A_shipment_is_stored_and_its_pallets_count_as_shipped()
    {
        using var app = SignedIn();
        // The test goes to the shipping page by its route, adds a shipment with one pallet, a
        // relation and a CMR, and waits for the CMR to show in the list.
        app.Run("go plantshipping/page", "wait buttonAddNew", "tap buttonAddNew", "check pallet_selected", "pick relationPicker Garden centre",
            "type entryCmr CMR-7", "tap buttonSave", "wait CMR-7");

        var shipment = Assert.Single((await app.Get<PlantShippingHandler>().Get()).Response);
        // Joining the pallets with commas checks that the shipment holds exactly the one pallet
        // that was ticked.
        Assert.Equal(("CMR-7", "-Relation0000000001", "-OrderPallet0000001"), (shipment.Cmr, shipment.RelationId, string.Join(",", shipment.Pallets)));
        // The pallet now points back at the shipment, which is how it counts as shipped.
        Assert.Equal(shipment.Id, (await app.Get<PlantOrderPalletHandler>().Get("-OrderPallet0000001")).Response.ShipmentId);

        // Editing changes only the CMR and keeps the same pallet.
        app.Run("tap edit_shipment", "type entryCmr CMR-8", "tap buttonSave", "wait edit_shipment");
        var edited = (await app.Get<PlantShippingHandler>().Get(shipment.Id)).Response;
        Assert.Equal(("CMR-8", "-OrderPallet0000001"), (edited.Cmr, string.Join(",", edited.Pallets)));
        app.Run("tap buttonAddNew", "type entryCmr CMR-9", "tap buttonSave", "wait edit_shipment");
        // A new shipment saved with only a CMR has no relation, so the earlier pick is not carried
        // over to it.
        Assert.Null(Assert.Single((await app.Get<PlantShippingHandler>().Get()).Response, s => s.Cmr == "CMR-9").RelationId);
    }

    [Fact]
    public void Sync_now_reloads_the_home_page_on_the_UI_thread()
    {
        using var app = SignedIn();
        // The test waits until the first sync and the UI work have ended, so changes from the
        // earlier sync are not counted.
        for (var i = 0; i < 300 && (app.Syncing || !app.Phone.Ui.IsIdle); i++) Thread.Sleep(100);
        var changes = new List<(string name, bool offUi)>();
        var home = app.Phone.Ui.Invoke(() => (MainPageViewModel)Shell.Current.CurrentPage.BindingContext);
        // Each change is recorded together with whether it was raised off the UI thread, where
        // IsDispatchRequired is true.
        home.PropertyChanged += (_, e) => { lock (changes) changes.Add((e.PropertyName!, app.Phone.Ui.IsDispatchRequired)); };
        app.Run("tap Sync now");
        // The wait is at most 30 s for LastSyncTime to change after Sync now.
        for (var i = 0; i < 300 && !Seen(); i++) Thread.Sleep(100);
        Assert.True(Seen(), "the home page did not reload after Sync now");
        // No change to the home page may have been raised off the UI thread.
        lock (changes) Assert.DoesNotContain(changes, c => c.offUi);

        // Property changes are added from the UI thread while the test thread reads them, so both
        // sides lock the list.
        bool Seen() { lock (changes) return changes.Any(c => c.name == nameof(MainPageViewModel.LastSyncTime)); }
    }
}
