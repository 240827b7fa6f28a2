/*
 * Drives the Plants app's popups end to end inside a signed-in AppHarness. Each test stores its
 * fixtures through the business handlers, creates a popup through IPopupHandler with Show, and
 * sets values on the popup's dynamic view model on the UI thread. It then fires the popup's own
 * click handlers by reflection through Call. Results are checked by awaiting the popup's closing
 * task and reading back through the handlers, or, in one test, from a second Device on the same
 * cloud. Until polls on the UI thread for what the app produces in the background, such as a
 * nested popup or values set by an async void method.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using FarmManagement.AppViewModels.UI;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core;
using FarmManagement.MauiShared;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Models;
using FarmManagement.Models.Plants;
using FarmManagement.Plants.Views.Pages.Popups;
using FarmManagement.Plants.Views.Pages.Support;
using FarmManagement.PlantsApp.ViewModels;
using FarmManagement.PlantsApp.ViewModels.Builders;
using Mopups.Services;

namespace FarmManagement.Tests;

/// <summary>The Plants popups shown through the app's popup handler, input given to their view models.</summary>
[Collection("Cloud")]
public class PlantsPopupTests
{
    /// <summary>
    /// Starts the plants app and signs it in; the caller owns the harness and disposes it with
    /// using.
    /// </summary>
    private static AppHarness Plants()
    {
        var app = new AppHarness("plants");
        app.SignIn();
        return app;
    }

    /// <summary>Runs on the UI thread, as the app's pages do.</summary>
    private static Task<T> Ui<T>(AppHarness app, Func<Task<T>> work) => app.Phone.Ui.Invoke(work);

    /// <summary>Calls a popup's (or view model's) own method, e.g. the handler its button is wired to, waits for the task it returns, then lets the UI settle.</summary>
    private static void Call(AppHarness app, object target, string method, params object[] args)
    {
        // With no args, the target itself is passed as sender along with EventArgs.Empty, which
        // fits the (object, EventArgs) signature of click handlers; methods with other parameters
        // need their args given. The returned task must end within 30 s, then app.Run lets the
        // queued UI work settle.
        Assert.True(app.Phone.Ui.Invoke(() => Invoke(target, method, args.Length == 0 ? [target, EventArgs.Empty] : args)).Wait(TimeSpan.FromSeconds(30)));
        app.Run();
    }

    /// <summary>
    /// Looks the method up by name among public and non-public instance methods, so private
    /// handlers are reachable; the name must not be overloaded, or GetMethod throws. A void result
    /// becomes Task.CompletedTask, so an async void method is not waited for.
    /// </summary>
    private static Task Invoke(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(target, args) as Task ?? Task.CompletedTask;

    /// <summary>Waits (up to 10 s) for what the app does in the background, e.g. a popup it opens; fails naming it when it does not come.</summary>
    private static T Until<T>(AppHarness app, Func<T?> look, [CallerArgumentExpression(nameof(look))] string what = "") where T : class
    {
        // Up to 100 looks, 100 ms apart, each evaluated on the UI thread; it stops at the first
        // non-null result.
        for (var i = 0; i < 100 && app.Phone.Ui.Invoke(look) == null; i++) Thread.Sleep(100);
        // Looks once more, so the value returned is the one asserted, including when the loop ran
        // out.
        var seen = app.Phone.Ui.Invoke(look);
        Assert.True(seen != null, $"not seen in 10 s: {what}");
        return seen;
    }

    /// <summary>Creates the popup with IPopupHandler, initializes it and shows it; the task ends when it closes.</summary>
    private static Task<(P popup, dynamic vm, Task<object> closed)> Show<P>(AppHarness app, Func<P, Task> initialize) where P : AwaitablePopupPage =>
        Ui(app, async () =>
        {
            var popup = AppCore.Get<IPopupHandler>().CreatePopup<P>();
            await initialize(popup);
            // ShowAsync is started but not awaited, so the caller gets the closing task to await
            // after driving the popup; the view model is dynamic so the tests reach its members
            // without naming its type.
            return (popup, (dynamic)popup.BindingContext, popup.ShowAsync<object>());
        });

    private static async Task<CropType> Crop(AppHarness app)
    {
        // Two varieties, so order lines can pick "v-red" or "v-yellow" by Id; the callers read
        // crop.Id after Save.
        var crop = new CropType { Name = "Tomato", CropVarieties = [new() { Id = "v-red", Name = "Red" }, new() { Id = "v-yellow", Name = "Yellow" }] };
        await app.Get<CropHandler>().Save(crop);
        return crop;
    }

    private static async Task<PlantOrder> Order(AppHarness app, CropType crop, params (string variety, int amount, double price)[] lines)
    {
        // Each tuple becomes one PlantOrderCrop of the crop with that variety; e.g. ("v-red", 200,
        // 1) gives 200 plants at price 1.
        var order = new PlantOrder { DeliveryDate = DateTime.Today, Crops = lines.Select(l => new PlantOrderCrop { Crop = new() { CropId = crop.Id, CropVarietyId = l.variety }, Amount = l.amount, Price = l.price }).ToArray() };
        await app.Get<PlantOrderHandler>().Save(order);
        return order;
    }

    [Fact]
    public async Task Pallet_takes_its_amount_from_the_seedling_stock()
    {
        using var app = Plants();
        var crop = await Crop(app);
        var order = await Order(app, crop, ("v-red", 200, 1));
        var source = new PlantSource { Name = "Red seedlings", CropId = crop.Id, CropVarietyId = "v-red" };
        await app.Get<PlantSourceHandler>().Save(source);
        // 500 sprouts are added to the source, so putting 120 on the pallet should leave 380
        // (asserted below).
        await app.Get<StockActionHandler>().Save(new StockAction { Action = StockActionType.Add, StockType = StockType.Sprout, Amount = 500, PlantSourceId = source.Id, Date = DateTime.Now });

        var (popup, vm, closed) = await Show<EditPalletPopup>(app, p => p.Initialize());
        // AvailableStock is waited for with Until after the order is chosen, because it fills in
        // the background.
        app.Phone.Ui.Invoke(() => vm.SelectedOrder.Value = ((IEnumerable<PlantOrderViewModel>)vm.PlantOrders).Single(o => o.Id == order.Id));
        var seedlings = Until(app, () => ((IEnumerable<PlantStockViewModel>)vm.AvailableStock).FirstOrDefault());
        app.Phone.Ui.Invoke(() => { vm.SelectedStock.Value = seedlings; return vm.Amount.Value = "120"; });
        // Applying moves the chosen stock amount onto the pallet; Save_new_clicked then stores it
        // and closes the popup with the OrderPallet as its result.
        Call(app, popup, "apply_plants_clicked");
        Call(app, popup, "Save_new_clicked");
        var pallet = (OrderPallet)await closed;

        // The pallet is linked to the order, the sprout stock is 500 - 120 = 380, and exactly one
        // stock action of 120 references the pallet.
        Assert.Equal(order.Id, (await app.Get<PlantOrderPalletHandler>().Get(pallet.Id)).Response.OrderId);
        var stock = (await app.Get<StockActionHandler>().GetBySourceId(source.Id, StockType.Sprout)).Response;
        Assert.Equal(380, StockAction.CalculateStock(stock));
        Assert.Equal(120, Assert.Single((await app.Get<StockActionHandler>().GetByReference(pallet.Id)).Response).Amount);
    }

    [Fact]
    public async Task Pallet_saved_before_an_order_or_a_stock_is_chosen_is_stored_without_them()
    {
        using var app = Plants();
        var order = await Order(app, await Crop(app), ("v-red", 200, 1));
        var (popup, vm, closed) = await Show<EditPalletPopup>(app, p => p.Initialize());
        // Held as object so that the Invoke call binds at compile time and returns a Task rather
        // than a dynamic value.
        object model = vm;
        // The view model's Save is called straight, with neither an order nor a stock chosen; it
        // has to end within 30 s.
        Assert.True(app.Phone.Ui.Invoke(() => Invoke(model, "Save")).Wait(TimeSpan.FromSeconds(30)));
        app.Phone.Ui.Invoke(() => { vm.SelectedOrder.Value = ((IEnumerable<PlantOrderViewModel>)vm.PlantOrders).Single(o => o.Id == order.Id); return vm.Amount.Value = "50"; });
        // Saved again with an order and an amount of "50" but still no stock chosen.
        Assert.True(app.Phone.Ui.Invoke(() => Invoke(model, "Save")).Wait(TimeSpan.FromSeconds(30)));
        Call(app, popup, "Save_new_clicked");
        var pallet = (OrderPallet)await closed;

        Assert.Equal(order.Id, (await app.Get<PlantOrderPalletHandler>().Get(pallet.Id)).Response.OrderId);
        // No stock action references the pallet, because no stock was chosen.
        Assert.Empty((await app.Get<StockActionHandler>().GetByReference(pallet.Id)).Response);
    }

    [Fact]
    public async Task Order_with_two_crop_lines_round_trips_through_the_cloud()
    {
        using var app = Plants();
        var crop = await Crop(app);
        var customer = new Relation { Name = "Garden shop" };
        await app.Get<RelationHandler>().Save(customer);

        // An empty PlantOrderViewModel makes the popup create a new order.
        var (popup, vm, closed) = await Show<OrderEditPopup>(app, p => p.Initialize(new PlantOrderViewModel()));
        app.Phone.Ui.Invoke(() => { vm.EditDeliveryDate.Value = DateTime.Today.AddDays(3); return vm.SelectedRelation.Value = ((IEnumerable<Relation>)vm.Relations).Single(r => r.Id == customer.Id); });
        foreach (var (variety, amount) in new[] { ("v-red", 100), ("v-yellow", 40) })
        {
            Call(app, popup, "add_plant_clicked");
            // add_plant_clicked opens the line popup in the background; PopupStack[^1] is the most
            // recently pushed popup.
            var line = Until(app, () => MopupService.Instance.PopupStack[^1] as OrderEditCropPopup);
            dynamic lineVm = line.BindingContext;
            app.Phone.Ui.Invoke(() =>
            {
                lineVm.EditCrop.Value = ((IEnumerable<CropType>)lineVm.Crops).Single(c => c.Id == crop.Id);
                lineVm.EditCropVariety.Value = ((IEnumerable<CropVariety>)lineVm.CropVarietys).Single(v => v.Id == variety);
                // Here Amount is set as a number, unlike the text amounts of the other popups.
                return lineVm.Amount.Value = amount;
            });
            // Saving the line closes its popup, so the next pass opens a fresh one from the order
            // popup.
            Call(app, line, "Save_Clicked");
        }
        Call(app, popup, "Save_Clicked");
        Assert.Equal(true, await closed);
        // Pushes the pending changes with a default cancellation token, so that another device can
        // fetch them.
        await app.Get<PlantOrderHandler>().PushChangesToCloud(default);

        // A separate device signed into the same cloud, so whatever it finds must have come
        // through the cloud.
        var other = await new Device(app.Cloud).SignIn();
        // The window runs from yesterday to one minute from now; the order is picked by its
        // customer, because the test never learns its Id, and exactly one match is required.
        var order = Assert.Single((await other.Get<PlantOrderHandler>().GetNew(DateTime.Today.AddDays(-1), DateTime.Now.AddMinutes(1))).Response, o => o.RelationId == customer.Id);
        Assert.Equal(DateTime.Today.AddDays(3), order.DeliveryDate);
        // The lines come back in the order they were added: red 100, then yellow 40.
        Assert.Equal(["v-red:100", "v-yellow:40"], order.Crops.Select(c => $"{c.Crop.CropVarietyId}:{c.Amount}"));
    }

    [Fact]
    public async Task Payment_lowers_the_open_amount_and_deleting_it_raises_it_again()
    {
        using var app = Plants();
        // 100 plants at 2.5 make an order total of 250.
        var stored = await Order(app, await Crop(app), ("v-red", 100, 2.5));
        // The popup takes a view model built from the stored order, and it is built on the UI
        // thread.
        var order = await Ui(app, () => AppCore.Get<ViewModelBuilder>().BuildViewModel<PlantOrderViewModel, PlantOrder>(stored));

        var (popup, vm, closed) = await Show<OrderPaymentPopup>(app, p => Invoke(p, "Initialize", order));
        // Adds one blank payment line, which Single then takes.
        Call(app, popup, "Save_new_clicked");
        PaymentViewModel payment = app.Phone.Ui.Invoke(() => ((IEnumerable<PaymentViewModel>)vm.Payments).Single());
        app.Phone.Ui.Invoke(() => payment.Amount.Value = "100");
        // Save is async void, so Call returns before it ends; Until then waits for Remaining to
        // reach 250 - 100 = 150.
        Call(app, (object)vm, "Save", payment); // async void: its end is seen in what it sets last
        Until(app, () => vm.Remaining.Value == 150d ? "saved" : null);
        Assert.Equal(250d, (double)vm.Total.Value);
        Assert.Equal(100, Assert.Single((await app.Get<PlantOrderHandler>().Get(order.Id)).Response.Payments).Amount);

        // Delete is also awaited through Remaining; the payment gone puts it back to the full 250.
        Call(app, (object)vm, "Delete", payment);
        Until(app, () => vm.Remaining.Value == 250d ? "deleted" : null);
        Assert.Empty((await app.Get<PlantOrderHandler>().Get(order.Id)).Response.Payments);
        Call(app, popup, "close_clicked");
        await closed;
    }

    [Fact]
    public async Task Source_tree_opens_a_child_for_editing_and_the_edit_is_saved()
    {
        using var app = Plants();
        var supplier = new Relation { Name = "Nursery" };
        await app.Get<RelationHandler>().Save(supplier);
        var handler = app.Get<PlantSourceHandler>();
        var parent = new PlantSource { Name = "Mother" };
        await handler.Save(parent);
        await handler.Save(new PlantSource { Name = "Cutting", ParentId = parent.Id });

        var opened = await Ui(app, async () =>
        {
            var builder = AppCore.Get<ViewModelBuilder>();
            var root = await builder.BuildViewModel<PlantSourceViewModel, PlantSource>(parent);
            // Children are added by hand from GetByParent, so the tree has exactly the one
            // "Cutting" child.
            foreach (var child in (await handler.GetByParent(parent.Id)).Response)
                root.Children.Add(await builder.BuildViewModel<PlantSourceViewModel, PlantSource>(child));
            var control = AppCore.Get<PlantSourceControl>();
            var requested = new TaskCompletionSource<PlantSourceViewModel>();
            // The first OpenSettingsRequested completes the task; TrySetResult ignores any later
            // one.
            control.OpenSettingsRequested += (_, source) => requested.TrySetResult(source);
            control.BindingContext = root;
            control.InitializeTree();
            // childrenContainer holds one PlantSourceControl per child, and Single requires
            // exactly one.
            var childControl = (PlantSourceControl)control.FindByName<VerticalStackLayout>("childrenContainer").Single();
            // The child's last Button in its visual tree is taken as its edit button, so this
            // depends on the layout's order.
            var edit = childControl.GetVisualTreeDescendants().OfType<Button>().Last();
            ((IButton)edit).Clicked();
            // Awaited inside the UI-thread call, this yields the source the child control asked to
            // open.
            return await requested.Task;
        });
        Assert.Equal("Cutting", opened.Name);

        var (popup, vm, closed) = await Show<PlantSourceEdit>(app, p => p.Initialize(opened));
        // MBNumber is entered as the text "7" and read back as the number 7.
        app.Phone.Ui.Invoke(() => { vm.Name.Value = "Cutting A"; vm.MBNumber.Value = "7"; return vm.SelectedRelation.Value = ((IEnumerable<Relation>)vm.Relations).Single(r => r.Id == supplier.Id); });
        Call(app, popup, "Save_Clicked");
        Assert.Equal(true, await closed);
        var saved = (await handler.Get(opened.Id)).Response;
        // ParentId is compared as well, to show that the edit kept the link to the parent.
        Assert.Equal(("Cutting A", 7, supplier.Id, parent.Id), (saved.Name, saved.MBNumber, saved.OriginRelationId, saved.ParentId));
    }

    [Fact]
    public async Task Stock_entries_added_used_destroyed_and_deleted_move_the_stock_figure()
    {
        using var app = Plants();
        var source = new PlantSource { Name = "Mother" };
        await app.Get<PlantSourceHandler>().Save(source);

        // Starts with no existing actions, for the MotherBlocks stock of the new source.
        var (popup, vm, closed) = await Show<StockPopup>(app, p => Invoke(p, "Initialize", Enumerable.Empty<StockAction>(), StockType.MotherBlocks, source.Id));
        // Three entries of types 0, 1 and 2; the asserted 230 is 300 - 50 - 20, so the second and
        // third lower the stock.
        foreach (var (type, amount) in new[] { (0, "300"), (1, "50"), (2, "20") })
        {
            app.Phone.Ui.Invoke(() => { vm.NewType.Value = type; return vm.NewAmount.Value = amount; });
            Call(app, popup, "Save_new_clicked");
            // NewAmount is cleared to "" once an entry is saved, which marks the end of each pass.
            Until(app, () => vm.NewAmount.Value == "" ? "saved" : null);
        }
        Assert.Equal(230, (int)vm.StockAmount.Value);
        // 230 + 20 = 250 shows that the last entry removed is the 20; this is checked without
        // Until, so Delete has to be done when Call returns.
        Call(app, (object)vm, "Delete", ((IEnumerable<StockAction>)vm.StockActions).Last());
        Assert.Equal(250, (int)vm.StockAmount.Value);
        // The stored actions give the same 250 as the view model.
        Assert.Equal(250, StockAction.CalculateStock((await app.Get<StockActionHandler>().GetBySourceId(source.Id, StockType.MotherBlocks)).Response));
        Call(app, popup, "Button_Clicked");
        await closed;
    }

    [Fact]
    public async Task Relation_is_saved_with_its_name()
    {
        using var app = Plants();
        var (popup, vm, closed) = await Show<EditRelationPopup>(app, p => p.Initialize(new RelationViewModel()));
        app.Phone.Ui.Invoke(() => vm.Name.Value = "Flower market");
        Call(app, popup, "Save_new_clicked");
        await closed;
        // A non-null Id shows that the saved relation was given one.
        Assert.Contains((await app.Get<RelationHandler>().Get()).Response, r => r.Name == "Flower market" && r.Id != null);
    }
}
