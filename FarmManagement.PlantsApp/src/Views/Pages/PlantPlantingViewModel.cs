/*
 * Backs a planting page that lists the active day's plant stock actions and lets the user add,
 * edit and delete them. Initialize leaves edit mode, formats the active date and calls Load, which
 * fills the sector and source pick lists once and rebuilds the day's rows on every call. Edit
 * copies a row into the form fields and remembers it; Save turns the remembered row plus the form
 * values into a StockAction, stores it, clears the form and reloads. Delete removes a row's
 * underlying action and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;
using FarmManagement.PlantsApp.ViewModels;
using Microsoft.Maui.Controls;
#nullable enable
namespace FarmManagement.Plants.Views.Pages;

public class PlantPlantingViewModel : BasicViewModel
{
    /// <summary>
    /// Set when Load is called while another load is running, so overlapping requests collapse into
    /// one extra reload after the current one finishes.
    /// </summary>
    private bool loadRequestedWhileBusy = false;
    private Boolean IsBusy;
    PlantSourceHandler plantSourceHandler;
    StockActionHandler stockActionHandler;
    HarvestSectorHandler harvestSectorHandler;
    PersonDataHandler personDataHandler;
    ApplicationViewState applicationViewState;

    public Observable<string> ActiveDate { get; set; } = new();
    public RangeObservableCollection<PlantSource> Sources { get; set; } = new();
    public RangeObservableCollection<HarvestSector> Sectors { get; set; } = new();
    public RangeObservableCollection<PlantingSproutViewModel> TodayData { get; set; } = new();
    public Observable<PlantSource> SelectedSource { get; set; } = new();
    public Observable<HarvestSector> SelectedTarget { get; set; } = new();
    public Observable<string> Amount { get; set; } = new ();
    public Observable<bool> Editing { get; set; } = new() { Value = false };

    public PlantPlantingViewModel(
        PlantSourceHandler plantSourceHandler, StockActionHandler stockActionHandler,
        HarvestSectorHandler harvestSectorHandler,
        PersonDataHandler personDataHandler,
        BoxHandler boxHandler,
        ApplicationViewState applicationViewState)
    {
        this.plantSourceHandler = plantSourceHandler;
        this.stockActionHandler = stockActionHandler;
        this.harvestSectorHandler = harvestSectorHandler;
        this.personDataHandler = personDataHandler;
        this.applicationViewState = applicationViewState;
    }

    public async Task Initialize()
    {
        Editing.Value = false;
        // Produces a zero-padded day, month and four-digit year joined by dashes.
        ActiveDate.Value = applicationViewState.ActiveDate.ToString("dd-MM-yyyy");
        await Load();
    }


    async Task Load()
    {
        if (!IsBusy)
        {
            IsBusy = true;
            try
            {
                IsLoaded = false;

                // Sectors and sources are fetched only while their lists are empty, so they load
                // once per view model; only the day's actions are refetched on every call.
                if (!Sectors.Any())
                {
                    var sectors = await harvestSectorHandler.Get(false);
                    if (sectors.Response != null)
                    {
                        // Only sectors of the Plants type are offered as planting targets.
                        var plantingSectors = sectors.Response.Where(s => s.SectorType == HarvestSectorType.Plants).ToList();
                        Sectors.AddRange(plantingSectors);
                    }
                }

                if (!Sources.Any())
                {
                    var data = await plantSourceHandler.Get(false);
                    Sources.Clear();
                    Sources.AddRange(data.Response);
                }

                var response = await stockActionHandler.GetForActiveDate(StockType.Plant);
                TodayData.Clear();
                foreach (var action in response.Response)
                {
                    // Each row awaits its lookups one after another, so rows are added in the
                    // order the response returns them.
                    var model = await BuildViewModel(action);
                    TodayData.Add(model);
                }

                IsLoaded = true;
            }
            catch (Exception ex) { Shell.Current.CurrentPage.DisplayAlert(ex.Message, ex.StackTrace, "ok"); }
            // Reached after the catch as well, so a failed load does not block later loads.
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

    /// <summary>
    /// Lookup results are read with null-conditional access, so a missing sector or person gives a
    /// null name rather than an exception; Original keeps the source action for Delete.
    /// </summary>
    async Task<PlantingSproutViewModel> BuildViewModel(StockAction d)
    {
        var sectorResponse = await harvestSectorHandler.Get(d.ReferenceId);
        var plantSourceResponse = await plantSourceHandler.Get(d.PlantSourceId);
        var personResponse = await personDataHandler.Get(d.ByPersonId);
        return new PlantingSproutViewModel()
        {
            Amount = d.Amount,
            Date = d.Date,
            ByPersonId = d.ByPersonId,
            Id = d.Id,
            IsDeleted = d.IsDeleted,
            IsSynchronized = d.IsSynchronized,
            PlantSourceId = d.PlantSourceId,
            ReferenceId = d.ReferenceId,
            PlantSourceName = plantSourceResponse.Response?.Name,
            CompletedByName = personResponse?.Response?.Name,
            SectorName = sectorResponse?.Response?.Name,
            Original = d,
        };
    }

    internal async Task Save()
    {
        // New rows get defaults: the current user as the person, and the active date when the date
        // is still DateTime.MinValue.
        if (editTarget.ByPersonId == null)
        {
            editTarget.ByPersonId = applicationViewState.CurrentUser.PersonId;
        }

        if (editTarget.Date == DateTime.MinValue)
        {
            editTarget.Date = applicationViewState.ActiveDate;
        }
        
        // Reusing editTarget.Id makes the save apply to the edited record; an unselected source or
        // sector is stored as null.
        var record = new StockAction()
        {
            Id = editTarget.Id,
            Date = editTarget.Date,
            PlantSourceId = SelectedSource.Value?.Id,
            ReferenceId = SelectedTarget.Value?.Id,
            StockType = StockType.Plant,
            ByPersonId = editTarget.ByPersonId,
            ReferenceType = StockActionReferenceType.Sector,
        };

        int amount = 0;
        // A failed parse leaves the amount at 0, so both "12a" and an empty field save as 0.
        int.TryParse(Amount.Value, out amount);
        record.Amount = amount;
        
        await stockActionHandler.Save(record, false);

        // The form is cleared before reloading, so the next Save starts from empty fields.
        Amount.Value = null;
        SelectedSource.Value = null;
        SelectedTarget.Value = null;
        Editing.Value = false;
        await Load();
    }

    /// <summary>
    /// The row being edited: Edit sets it and Save reads it.
    /// </summary>
    PlantingSproutViewModel? editTarget = null;

    internal async Task Edit(PlantingSproutViewModel ctx)
    {
        editTarget = ctx;
        Amount.Value = ctx.Amount.ToString();
        // Matched by id against the loaded lists; a sector or source not in those lists leaves the
        // selection null.
        SelectedTarget.Value = Sectors.FirstOrDefault(s => s.Id == ctx.ReferenceId);
        SelectedSource.Value = Sources.FirstOrDefault(s => s.Id == ctx.PlantSourceId);
        Editing.Value = true;
    }

    internal async Task Delete(PlantingSproutViewModel ctx)
    {
        // The original StockAction is passed, not the display row, and the list is then reloaded
        // to drop the deleted entry.
        await stockActionHandler.Delete(ctx.Original);
        await Load();
    }
}
