/*
 * Backs a popup for creating an emergency work order, where the user picks crop type, variety,
 * box, location, sector, registration type and, optionally, a team leader. Each selection setter
 * pushes changes down a cascade: crop type refills the varieties, variety applies its default box
 * and refilters locations, and location refilters sectors. Every change to the save inputs
 * recomputes CanSave. Initialize must run first, because it fills the sector and crop-cycle caches
 * that location filtering reads, and then it prefills the fields from BaseWorkOrder when one is
 * set. EnableTeamPicker must be called before Initialize for team leaders to load, and Save turns
 * the selections into a new open WorkOrder.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.FruitApp.ViewModels.Helper;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using System.Collections.ObjectModel;

namespace FarmManagement.Views.PopUps.Work;


public class EmergencyNewWorkOrderPopupViewModel: BasicViewModel
{
    private readonly AccountDataHandler accountDataHandler;
    private readonly PersonDataHandler personDataHandler;
    private readonly CropCycleHandler cropCycleHandler;
    private readonly BusinessSettingsHandler businessSettingsHandler;
    private readonly BoxHandler boxHandler;
    private readonly WorkOrderPersonHandler workOrderPersonHandler;
    private readonly CropHandler cropHandler;
    private readonly HarvestSectorHandler harvestSectorHandler;
    private readonly HarvestLocationHandler harvestLocationHandler;
    private readonly HarvestOrderHandler harvestOrderHandler;
    private readonly WorkOrderHandler workOrderService;
    
    /// <summary>
    /// Supplies ActiveDate, which is used to match crop cycles to the chosen day, and CurrentUser,
    /// which is the fallback leader in Save.
    /// </summary>
    private readonly ApplicationViewState viewState;

    private HarvestLocation selectedLocation;
    public HarvestLocation SelectedLocation
    {
        get => selectedLocation;
        set
        {
            selectedLocation = value;
            OnPropertyChanged();
            DetermineCanSave();
            // ReloadSectors is async void, so the setter returns before Sectors is refilled.
            ReloadSectors();
        }
    }
    
    private HarvestSector selectedSector;
    public HarvestSector SelectedSector
    {
        get => selectedSector;
        set
        {
            selectedSector = value;
            OnPropertyChanged();
            DetermineCanSave();
        }
    }
        
    private BoxType selectedBoxType;
    public BoxType SelectedBoxType
    {
        get => selectedBoxType;
        set
        {
            selectedBoxType = value;
            OnPropertyChanged();
            DetermineCanSave();
        }
    }

    private CropType selectedCropType;
    public CropType SelectedCropType{
        get => selectedCropType;
        set
        {
            selectedCropType = value;
            OnPropertyChanged();
            DetermineCanSave();
            // The variety list is rebuilt here, but SelectedCropVariety keeps its current value.
            SetVarieties();
        }
    }


    private void SetVarieties()
    {
        // An unselected (null) crop type leaves the variety list empty.
        SelectedFruitVariantTypes.Clear();
        if (SelectedCropType != null)
            SelectedFruitVariantTypes.AddRange(SelectedCropType.CropVarieties);
    }
    
    private CropVariety selectedCropVariety;
    public CropVariety SelectedCropVariety{
        get => selectedCropVariety;
        set
        {
            selectedCropVariety = value;
            OnPropertyChanged();
            // This setter doesn't call DetermineCanSave itself. CanSave is recomputed only through
            // SelectedBoxType when SetDefaultBox assigns a box.
            SetDefaultBox();
            ReloadLocations();
        }
    }

    private void SetDefaultBox()
    {
        if (SelectedCropVariety != null && SelectedCropVariety.DefaultBox != null)
        {
            // The box is matched by Id against the loaded Boxes. If no loaded box matches,
            // SelectedBoxType becomes null. If the variety has no default box, the current box is
            // left as it is.
            SelectedBoxType = Boxes.FirstOrDefault(b => b.Id == SelectedCropVariety.DefaultBox.Id);
        }
    }

    private TeamLeaderViewModel selectedTeamLeader;
    public TeamLeaderViewModel SelectedTeamLeader
    {
        get => selectedTeamLeader;
        set
        {
            selectedTeamLeader = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// When set, Initialize preselects crop, variety, location, sector and registration type from
    /// this order. When the team picker is off, Save also takes the leader from it.
    /// </summary>
    public WorkOrder BaseWorkOrder { get; internal set; }
    public bool KeepHarvestOrder { get; internal set; }
    
    /// <summary>
    /// Labels are listed in Enum.GetValues order and rebuilt on each read. Save maps a label back
    /// to the enum by its index in this list.
    /// </summary>
    public List<string> RegistrationTypes =>
        Enum.GetValues<RegistrationType>().Select(RegistrationTypeLabelHelper.RegistrationTypeName).ToList();

    public RangeObservableCollection<HarvestLocation> Locations { get; set; } = new();
    public RangeObservableCollection<HarvestSector> Sectors { get; set; } = new();
    public RangeObservableCollection<BoxType> Boxes { get; set; } = new();
    public ObservableCollection<CropType> FruitTypes { get; set; } = new();
    public RangeObservableCollection<CropVariety> SelectedFruitVariantTypes { get; set; } = new();
    
    public RangeObservableCollection<TeamLeaderViewModel> TeamLeaders { get; set; } = new();
    
    public Observable<bool> IsTeamPickerEnabled { get; set; } = new();

    public Observable<string> UISelectedRegistrationType { get; set; } = new ();
    public Observable<bool> CanSave { get; set; } = new();

    public EmergencyNewWorkOrderPopupViewModel( AccountDataHandler accountDataHandler,
                                                PersonDataHandler personDataHandler,
                                                CropCycleHandler cropCycleHandler, 
                                                BusinessSettingsHandler businessSettingsHandler, 
                                                BoxHandler boxHandler, 
                                                WorkOrderPersonHandler workOrderPersonHandler, 
                                                CropHandler cropHandler, 
                                                HarvestSectorHandler harvestSectorHandler, 
                                                HarvestLocationHandler harvestLocationHandler, 
                                                HarvestOrderHandler harvestOrderHandler,
                                                WorkOrderHandler workOrderService,
                                                ApplicationViewState viewState)
    {
        this.accountDataHandler = accountDataHandler;
        this.personDataHandler = personDataHandler;
        this.cropCycleHandler = cropCycleHandler;
        this.businessSettingsHandler = businessSettingsHandler;
        this.boxHandler = boxHandler;
        this.workOrderPersonHandler = workOrderPersonHandler;
        this.cropHandler = cropHandler;
        this.harvestSectorHandler = harvestSectorHandler;
        this.harvestLocationHandler = harvestLocationHandler;
        this.harvestOrderHandler = harvestOrderHandler;
        this.workOrderService = workOrderService;
        this.viewState = viewState;
        // Changing the registration type has no setter of its own, so this subscription keeps
        // CanSave current. The other inputs recompute it from their setters.
        UISelectedRegistrationType.Changed += UISelectedRegistrationType_Changed;
    }

    private void UISelectedRegistrationType_Changed(object? sender, EventArgs e)
    {
        DetermineCanSave();
    }

    private void DetermineCanSave()
    {
        // Saving needs a non-empty registration type and all five of crop type, variety, box,
        // location and sector. A team leader is not required.
        CanSave.Value = !string.IsNullOrEmpty(UISelectedRegistrationType.Value);
        CanSave.Value &= SelectedCropType != null;
        CanSave.Value &= SelectedCropVariety != null;
        CanSave.Value &= SelectedBoxType != null;
        CanSave.Value &= SelectedLocation != null;
        CanSave.Value &= SelectedSector != null;
    }

    /// <summary>
    /// Cache of every sector, filled once by LoadSectors. LocationContainsCropType reads it to find
    /// a location's sectors.
    /// </summary>
    private List<HarvestSector> allSectors = new();
    /// <summary>
    /// Cache of cycles that have started and have no end date, whatever ActiveDate is. LoadSectors
    /// instead matches cycles against the active date itself.
    /// </summary>
    private List<CropCycle> allActiveCropCycles = new();

    private async Task LoadSectors()
    {
        // Each cache is fetched only while it is empty, so later calls reuse it.
        if (!allSectors.Any())
        {
            var sectorsResponse = await harvestSectorHandler.Get();
            // Loads overlap, so the cache is replaced, not appended to.
            allSectors.Clear();
            allSectors.AddRange(sectorsResponse.Response);
        }
        
        if (!allActiveCropCycles.Any())
        {
            var cropCyclesResponse = await cropCycleHandler.Get();
            // Only include active crop cycles (StartDate is not MinValue and EndDate is MinValue)
            allActiveCropCycles.Clear();
            allActiveCropCycles.AddRange(cropCyclesResponse.Response.Where(c => c.StartDate > DateTime.MinValue && c.EndDate == DateTime.MinValue));
        }
        
        Sectors.Clear();
        var location = SelectedLocation;
        // Without a location, crop type and variety, Sectors stays empty after the clear above.
        if (location != null && SelectedCropType != null && SelectedCropVariety != null)
        {
            var sectorsResponse = await harvestSectorHandler.GetByLocationId(location.Id);

            if (sectorsResponse.Success)
            {
                var date = viewState.ActiveDate.Date;
                var newData = new List<HarvestSector>();
                foreach (var sector in sectorsResponse.Response)
                {
                    // One request per sector, run one after another. A cycle counts when it covers
                    // the day: with an active date of the 10th, a cycle starting on the 1st with
                    // no end date qualifies, while one that ended on the 5th does not.
                    var cycles = (await cropCycleHandler.GetBySector(sector.Id)).Response
                        ?.Where(c => c.StartDate <= date && (c.EndDate == DateTime.MinValue || c.EndDate >= date));

                    // A null cycle response makes the comparison null, which is not equal to true,
                    // so that sector is skipped.
                    if (cycles?.Any(c => c.CropId == SelectedCropType.Id && c.CropVarietyId == SelectedCropVariety.Id) == true)
                    {
                        newData.Add(sector);
                    }
                }
                // Loads overlap (location setter and Initialize), so the list is replaced at once, and
                // only by the load of the location still selected.
                if (location != SelectedLocation) return;
                Sectors.Clear();
                Sectors.AddRange(newData);
            }
        }
    }
    
    private async Task LoadLocations()
    {
        // With no variety chosen, the current Locations list is left untouched.
        if (SelectedCropVariety == null)
        {
            return;
        }

        var locationResponse = await harvestLocationHandler.Get();
        if (locationResponse.Success)
        {
            // With no crop type chosen, every location is kept. Otherwise a location must hold the
            // chosen crop and variety.
            var locationsWithVariety = locationResponse.Response.Where((l) =>
                SelectedCropType == null ||
                LocationContainsCropType(l, SelectedCropType.Id, SelectedCropVariety.Id)).ToList();

            Locations.Clear();
            Locations.AddRange(locationsWithVariety); 
            
            if (Locations.Count == 1)
            {
                // Auto-selecting the only match goes through the setter, which also reloads
                // sectors.
                SelectedLocation = Locations[0];                
            }
        }
    }
    
    private async Task LoadBoxes()
    {
        var boxesResponse = await boxHandler.Get();
        if (boxesResponse.Success)
        {
            Boxes.Clear();
            Boxes.AddRange(boxesResponse.Response);
        }
    }
    
    private async Task LoadFruit()
    {
        var fruitResponse = await cropHandler.Get();
        if (fruitResponse.Success)
        {
            // A failed request leaves the previous list in place. The property-changed call
            // afterwards still fires.
            FruitTypes.Clear();
            foreach (var fruit in fruitResponse.Response)
            {
                FruitTypes.Add(fruit);
            }
        }

        // FruitTypes is a plain ObservableCollection filled item by item, so the whole property is
        // also announced as changed.
        OnPropertyChanged(nameof(FruitTypes));
    }
    
    private async Task LoadTeamLeaders()
    {
        // The list is cleared even when the picker is off, so it stays empty then.
        TeamLeaders.Clear();
        if (IsTeamPickerEnabled.Value)
        {
            var response = await accountDataHandler.GetPickerTeamLeaders();
            if (response.Success)
            {
                var newData = new List<TeamLeaderViewModel>();
                foreach (var a in response.Response)
                {
                    // Accounts whose person lookup returns nothing are left out of the picker.
                    var personResponse = await personDataHandler.Get(a.PersonId);
                    if (personResponse.Response != null)
                    {
                        newData.Add(new TeamLeaderViewModel
                        {
                            AccountId = a.Id,
                            PersonId = a.PersonId,
                            Name = personResponse.Response.Name
                        });
                    }
                }

                TeamLeaders.AddRange(newData);
            }
        }
    }
    
    private bool LocationContainsCropType(HarvestLocation location, string? cropId, string? varietyId)
    {
        // A null crop id matches every location.
        if (cropId == null)
        {
            return true;
        }

        var locationSectors = allSectors.Where(s => s.LocationId == location.Id);
        // First test: an open crop cycle for this crop and variety sits on one of the location's
        // sectors.
        bool contains = allActiveCropCycles.Any(c => c.CropId == cropId && 
                                                    c.CropVarietyId == varietyId && 
                                                    locationSectors.Any(ls => ls.Id == c.SectorId));

        if (!contains)
        {
            // Fallback: a sector of the location is itself tagged with the crop and variety.
            contains = locationSectors.Any(s => s.CropId == cropId && s.CropVarietyId == varietyId);
        }

        return contains;
    }

    internal async Task<bool> Save()
    {
        // The list index is cast straight to the enum, so this holds only while the enum's values
        // run 0, 1, 2… in declaration order.
        RegistrationType selectedRegistrationType = (RegistrationType)RegistrationTypes.IndexOf(UISelectedRegistrationType.Value);
        string? teamLeaderId = SelectedTeamLeader?.AccountId;
        string? teamLeaderPersonId = SelectedTeamLeader?.PersonId;
        if (!IsTeamPickerEnabled.Value)
        {
            // With the picker off, any SelectedTeamLeader is ignored. The leader comes from
            // BaseWorkOrder, or from the current user when there is none.
            teamLeaderId = BaseWorkOrder == null ? viewState.CurrentUser.Id : BaseWorkOrder.AssignedLeaderId;
            teamLeaderPersonId = BaseWorkOrder == null ? viewState.CurrentUser.PersonId : BaseWorkOrder.AssignedLeaderPersonId;
        }

        // The sector's own cycle is the default. It is replaced only when the order is dated
        // before today and a cycle covering that date is found.
        var cropCycleId = SelectedSector.CropCycleId;
        
        // Adjust crop cycle if date is in the past
        var date = viewState.ActiveDate;
        if (date.Date < DateTime.Now.Date)
        {
            // The first cycle of the sector that covers the active date wins. When none is found,
            // the sector's cycle stays.
            var activeCycle = (await cropCycleHandler.GetBySector(SelectedSector.Id)).Response
                ?.Where(c => c.StartDate <= date && (c.EndDate == DateTime.MinValue || c.EndDate >= date))
                .FirstOrDefault();
            
            if (activeCycle != null)
            {
                cropCycleId = activeCycle.Id;
            }
        }

        var order = new WorkOrder
        {
            SectorId = SelectedSector.Id,
            CropCycleId = cropCycleId,
            BoxId = SelectedBoxType.Id,
            Open = true,
            Date = viewState.ActiveDate,
            Created = DateTime.UtcNow,
            AssignedLeaderId = teamLeaderId,
            RegistrationType = selectedRegistrationType,
            AssignedLeaderPersonId = teamLeaderPersonId
        };

        // Read before the save call, so it reflects the order as built here.
        bool isNew = order.Id == null;

        await workOrderService.Save(order, false);

        if (isNew)
        {
            await workOrderPersonHandler.AddTeamPerson(order.Id);
        }
        // Returns true once both awaits finish. The results of the two calls are not inspected.
        return true;
    }

    /// <summary>
    /// Async void lets the property setters start a reload they cannot await. Exceptions therefore
    /// never reach the setter that called it.
    /// </summary>
    internal async void ReloadLocations()
    {
        await LoadLocations();
    }

    internal async void ReloadSectors()
    {
        await LoadSectors();
    }

    internal async Task Initialize()
    {
        // The three loads run concurrently. LoadSectors fills the caches that LoadLocations later
        // depends on.
        await Task.WhenAll(LoadSectors(), LoadFruit(), LoadBoxes());

        if (BaseWorkOrder != null && !string.IsNullOrEmpty(BaseWorkOrder.CropCycleId))
        {
            var cropCycle = await cropCycleHandler.Get(BaseWorkOrder.CropCycleId);
            // The crop type must be set first, because its setter fills SelectedFruitVariantTypes,
            // which the variety lookup below searches.
            SelectedCropType = FruitTypes.FirstOrDefault(f => f.Id == cropCycle.Response.CropId);
            SelectedCropVariety = SelectedFruitVariantTypes.FirstOrDefault(f => f.Id == cropCycle.Response.CropVarietyId);
        }
        
        // The variety setter has already started a location reload. Awaiting LoadLocations here
        // makes sure Locations is filled before the base order's location is looked up.
        await Task.WhenAll(LoadLocations(), LoadTeamLeaders());

        HarvestSector sector = null;
        if (BaseWorkOrder != null)
        {
            sector = allSectors.FirstOrDefault(s => s.Id == BaseWorkOrder.SectorId);
            // The base order's sector is found in the cache to get its location. Setting the
            // location starts a sector reload in the background.
            SelectedLocation = Locations.FirstOrDefault(l => l.Id == sector?.LocationId);
        }
        
        // Awaited explicitly so that Sectors is current before the preselected sector is assigned.
        await LoadSectors();
        SelectedSector = sector;
        
        var businessSettingsResponse = await businessSettingsHandler.GetFirstOrDefault();
        if (businessSettingsResponse.Response != null)
        {
            // Setting Value raises Changed, which recomputes CanSave. The business default is
            // applied first, so a base order's registration type overrides it.
            UISelectedRegistrationType.Value = RegistrationTypeLabelHelper.RegistrationTypeName(businessSettingsResponse.Response.DefaultRegistrationType);
        }
        if (BaseWorkOrder != null)
        {
            UISelectedRegistrationType.Value = RegistrationTypeLabelHelper.RegistrationTypeName(BaseWorkOrder.RegistrationType);
        }
    }

    internal void EnableTeamPicker()
    {
        // Must be called before Initialize for TeamLeaders to load. It also makes Save use
        // SelectedTeamLeader.
        IsTeamPickerEnabled.Value = true;
    }
}
