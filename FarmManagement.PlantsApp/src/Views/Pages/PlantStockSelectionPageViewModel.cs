/*
 * Backs the sprout stock page: Load caches plant-type sectors and plant sources, then rebuilds
 * TodayData from the sprout stock actions of the active date with source and person names filled
 * in. Selecting a source recomputes PlantsAvailable from that source's plant and sprout totals.
 * Edit copies an item into the Amount and SelectedSource form fields and remembers it, and Save
 * writes a new StockAction built from that item and the form, then resets the form and reloads.
 * Load calls made while one is running are queued through the busy flags.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Extensions;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;
using FarmManagement.PlantsApp.ViewModels;
using FarmManagement.PlantsApp.ViewModels.Builders;

namespace FarmManagement.Plants.Views.Pages;

public class PlantStockSelectionPageViewModel : BasicViewModel
{
    /// <summary>
    /// Set when Load is called during another Load, so one extra load runs afterwards however many
    /// calls arrived.
    /// </summary>
    private bool loadRequestedWhileBusy;
    private bool IsBusy;
    /// <summary>
    /// Item chosen by Edit; Save reads it, so Edit must run before Save.
    /// </summary>
    StockActionViewModel editItem;

    private readonly PlantSourceHandler plantSourceHandler;
    private readonly ViewModelBuilder viewModelBuilder;
    private readonly StockActionHandler stockActionHandler;
    private readonly HarvestSectorHandler harvestSectorHandler;
    private readonly ApplicationViewState applicationViewState;
    private readonly PersonDataHandler personDataHandler;

    public Observable<string> ActiveDate { get; set; } = new Observable<string>();
    public RangeObservableCollection<PlantSource> Sources { get; set; } = new RangeObservableCollection<PlantSource>();
    public RangeObservableCollection<HarvestSector> Sectors { get; set; } = new RangeObservableCollection<HarvestSector>();
    public RangeObservableCollection<StockActionViewModel> TodayData { get; set; } = new RangeObservableCollection<StockActionViewModel>();
    public Observable<PlantSource> SelectedSource { get; set; } = new Observable<PlantSource>();
    public Observable<int> PlantsAvailable { get; set; } = new Observable<int>();
    public Observable<string> Amount { get; set; } = new Observable<string>();    
    public Observable<bool> Editing { get; set; } = new Observable<bool>()    { Value = false       };

    public PlantStockSelectionPageViewModel(
        PlantSourceHandler plantSourceHandler, 
        ViewModelBuilder viewModelBuilder,
        StockActionHandler stockActionHandler,
        HarvestSectorHandler harvestSectorHandler,
        ApplicationViewState applicationViewState,
        PersonDataHandler personDataHandler)
    {
        this.plantSourceHandler = plantSourceHandler;
        this.viewModelBuilder = viewModelBuilder;
        this.stockActionHandler = stockActionHandler;
        this.harvestSectorHandler = harvestSectorHandler;
        this.applicationViewState = applicationViewState;
        this.personDataHandler = personDataHandler;

        SelectedSource.Changed += SelectedSource_Changed;
    }

    private async void SelectedSource_Changed(object? sender, EventArgs e)
    {
        await CalculateRemaining();
    }

    /// <summary>
    /// Available plants are planted minus sprouted for the selected source: plant actions of 100
    /// and 50 against sprout actions of 30 give 120. With no plant actions it stays 0 even if
    /// sprout actions exist.
    /// </summary>
    private async Task CalculateRemaining()
    {
        PlantsAvailable.Value = 0;
        
        if (SelectedSource.Value == null)
            return;

        var yieldsData = await stockActionHandler.GetBySourceId(SelectedSource.Value.Id, StockType.Plant);
        var storesData = await stockActionHandler.GetBySourceId(SelectedSource.Value.Id, StockType.Sprout);
        
        if (yieldsData.Response.Any())
        {            
            var yieldsTotal = yieldsData.Response.Sum(y => y.Amount);
            var storesTotal = storesData.Response.Sum(s => s.Amount);
            PlantsAvailable.Value = yieldsTotal - storesTotal;
        }
    }

    public async Task Initialize()
    {
        ActiveDate.Value = applicationViewState.ActiveDate.ToString("dd-MM-yyyy");
        await Load();

        await CalculateRemaining();
    }

    async Task Load()
    {
        if (!IsBusy)
        {
            IsBusy = true;

            try
            {
                IsLoaded = false;
                
                // Sectors and sources are fetched only while their lists are empty, so they are
                // cached for the view model's lifetime and later loads reuse them.
                if (!Sectors.Any())
                {
                    var allSectors = await harvestSectorHandler.Get(false);

                    if (allSectors.Response != null)
                    {
                        var plantSectors = allSectors.Response.Where(s => s.SectorType == HarvestSectorType.Plants).ToList();
                        Sectors.AddRange(plantSectors);
                    }
                }

                if (!Sources.Any())
                {
                    var data = await plantSourceHandler.Get(false);
                    Sources.Clear();
                    Sources.AddRange(data.Response);
                }

                var stockData = await stockActionHandler.GetForActiveDate(StockType.Sprout);
                
                TodayData.Clear();
                foreach (var item in stockData.Response)
                {
                    // Each row is built through the view model builder and then given names: the
                    // source name from the cached Sources, null if absent, and the person name
                    // from one lookup per item.
                    var viewModel = await viewModelBuilder.BuildViewModel<StockActionViewModel, StockAction>(item);
                    viewModel.PlantSourceName = Sources.FirstOrDefault(s => s.Id == item.PlantSourceId)?.Name;
                    viewModel.CompletedByName = (await personDataHandler.Get(item.ByPersonId))?.Response?.Name;
                    TodayData.Add(viewModel);
                }

                IsLoaded = true;
            }
            catch (Exception ex)
            {
                // The alert shows the message and stack trace; IsLoaded stays false after a
                // failure, while IsBusy is still cleared below.
                Shell.Current.CurrentPage.DisplayAlert(ex.Message, ex.StackTrace, "ok");
            }

            IsBusy = false;

            if (loadRequestedWhileBusy)
            {
                loadRequestedWhileBusy = false;
                await Load();
            }
        }
        else
        {
            loadRequestedWhileBusy = true;
        }
    }

    internal async Task Save()
    {
        // New items get the current user's person and the active date as defaults.
        if (editItem.ByPersonId == null)
            editItem.ByPersonId = applicationViewState.CurrentUser.PersonId;

        if (editItem.Date == DateTime.MinValue)
            editItem.Date = applicationViewState.ActiveDate;

        // A fresh StockAction is saved with the edited item's id, date and person, but the source
        // comes from the form selection and the type is always Sprout.
        var eventItem = new StockAction()
        {
            Id = editItem.Id,
            Date = editItem.Date,
            PlantSourceId = SelectedSource.Value?.Id,
            ByPersonId = editItem.ByPersonId,
            StockType = StockType.Sprout
        };

        // Empty or non-numeric input leaves amount at 0, so it is saved as zero rather than
        // rejected.
        int.TryParse(Amount.Value, out int amount);
        eventItem.Amount = amount;

        await stockActionHandler.Save(eventItem, false);

        // Form fields are cleared before reloading; editItem keeps pointing at the last item.
        Amount.Value = null;
        SelectedSource.Value = null;
        Editing.Value = false;        

        await Load();
    }

    internal async Task Delete(StockActionViewModel ctx)
    {
        await stockActionHandler.Delete(ctx);
        await Load();
    }

    internal async Task Edit(StockActionViewModel ctx)
    {
        editItem = ctx;
        Amount.Value = editItem.Amount.ToString();
        // Matched against the cached Sources, giving null when the item's source is not among
        // them.
        SelectedSource.Value = Sources.FirstOrDefault(s => s.Id == ctx.PlantSourceId);

        Editing.Value = true;

    }
}
