/*
 * Backs a popup that creates a work order: the user picks a harvest location, one of its sectors,
 * a registration type and, unless one is passed in, a team leader. InitValues stores the passed
 * ids and runs the location, sector and team leader loads side by side. Locations are kept only
 * when they grow the given crop and variety. ReloadSectors, called after a location is picked,
 * lists that location's sectors with a matching crop cycle active on the app's active date. Every
 * picker setter recomputes CanSave, and Save stores the order and, for a new one, adds the team's
 * people.
 */
using CommunityToolkit.Maui;
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Business.Model;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Extensions;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.FruitApp.ViewModels.Helper;

namespace FarmManagement.Views.PopUps.Work;

public class NewWorkOrderPopupViewModel(ApplicationViewState applicationViewState, HarvestSectorHandler harvestSectorHandler,
        HarvestLocationHandler harvestLocationHandler, WorkOrderHandler workOrderService,
        WorkOrderPersonHandler workOrderPersonHandler, CropCycleHandler cropCycleHandler,
        PersonDataHandler employeeDataService, AccountDataHandler accountDataService)
    : BasicViewModel
{
    private HarvestLocation? selectedLocation;
    public HarvestLocation? SelectedLocation
    {
        get
        {
            return selectedLocation;
        }

        set
        {
            selectedLocation = value;
            OnPropertyChanged();
            UpdateState();
        }
    }

    private void UpdateState()
    {
        // Saving requires a location, a sector and a team leader, picked or passed in; every
        // setter of these calls this.
        CanSave = SelectedLocation != null && SelectedSector != null && (SelectedTeamLeader != null || !string.IsNullOrEmpty(TeamLeaderId));
    }

    private HarvestSector? selectedSector;
    public HarvestSector? SelectedSector
    {
        get
        {
            return selectedSector;
        }

        set
        {
            selectedSector = value;
            OnPropertyChanged();
            UpdateState();
        }
    }

    private bool showTeamLeader;
    private TeamLeaderViewModel? selectedTeamLeader;

    public TeamLeaderViewModel? SelectedTeamLeader
    {
        get
        {
            return selectedTeamLeader;
        }

        set
        {
            selectedTeamLeader = value;
            OnPropertyChanged();
            UpdateState();
        }
    }

    /// <summary>
    /// Set only by InitValues; when non-empty it stands in for a picked leader in CanSave and
    /// becomes the assigned leader id in Save.
    /// </summary>
    public string? TeamLeaderId
    {
        get; private set;
    }

    /// <summary>
    /// True only when InitValues got no leader id, so the picker is shown just when a leader must
    /// be chosen.
    /// </summary>
    public bool ShowTeamLeader
    {
        get
        {
            return showTeamLeader;
        }

        set
        {
            showTeamLeader = value;
            OnPropertyChanged();
        }
    }

    public string? BoxId
    {
        get; private set;
    }

    public string? CropId
    {
        get; private set;
    }
    public string? CropVarietyId { get; private set; }

    /// <summary>
    /// Labels in the enum's value order, rebuilt on every read; Save maps the chosen label back to
    /// the enum by its position here.
    /// </summary>
    public List<string> RegistrationTypes
    {
        get
        {
            return Enum.GetValues<RegistrationType>().Select(RegistrationTypeLabelHelper.RegistrationTypeName).ToList();
        }
    }

    private bool canSave;
    public bool CanSave
    {
        get
        {
            return canSave;
        }
        set
        {
            canSave = value;
            OnPropertyChanged();
        }
    }

    public RangeObservableCollection<HarvestLocation> Locations { get; set; } = [];
    public RangeObservableCollection<HarvestSector> Sectors { get; set; } = [];
    public RangeObservableCollection<TeamLeaderViewModel> TeamLeaders { get; set; } = [];
    public Observable<string> UISelectedRegistrationType { get; set; } = new();


    /// <summary>
    /// Lazily filled cache shared by every LocationContainsCropType call, so the cycles are fetched
    /// once for the whole location scan.
    /// </summary>
    List<CropCycle> allActiveCropCycles = [];

    internal async Task InitValues(string? boxId, string? cropId, string? cropVarietyId, string? teamLeaderId, RegistrationType? registrationType)
    {
        TeamLeaderId = teamLeaderId;
        ShowTeamLeader = string.IsNullOrEmpty(teamLeaderId);
        BoxId = boxId;
        CropId = cropId;
        CropVarietyId = cropVarietyId;
        // With no type passed in, the popup starts on Amount.
        UISelectedRegistrationType.Value = RegistrationTypeLabelHelper.RegistrationTypeName(registrationType ?? RegistrationType.Amount);

        // The three loads run concurrently; LoadSectors usually sees no location yet, so sectors
        // are filled later through ReloadSectors once a location is picked.
        await Task.WhenAll(LoadLocations(), LoadSectors(), LoadTeamLeaders());
    }

    private async Task LoadTeamLeaders()
    {
        // Cleared even when a leader id was passed, so the list stays empty and the hidden picker
        // has nothing to offer.
        TeamLeaders.Clear();

        if (string.IsNullOrEmpty(TeamLeaderId))
        {
            var accounts = await accountDataService.GetPickerTeamLeaders();

            if (accounts.Success)
            {
                var newData = new List<TeamLeaderViewModel>();
                foreach (var acc in accounts.Response)
                {
                    // Persons are fetched one at a time; an account whose lookup fails or returns
                    // null is left out of the list.
                    var person = await employeeDataService.Get(acc.PersonId);
                    if (person.Success && person.Response != null)
                    {
                        newData.Add(new TeamLeaderViewModel()
                        {
                            AccountId = acc.Id,
                            PersonId = acc.PersonId,
                            Name = person.Response.Name!
                        });
                    }
                }

                TeamLeaders.AddRange(newData);
            }
        }
    }

    private async Task LoadSectors()
    {
        // Cleared before the location check, so with no location the list ends empty.
        Sectors.Clear();

        // The location is captured once, so a later pick can be told apart when the awaits finish.
        var location = SelectedLocation;
        if (location != null)
        {
            var sectors = await harvestSectorHandler.GetByLocationId(location.Id);

            if (sectors.Success)
            {
                var date = applicationViewState.ActiveDate.Date;

                var newData = new List<HarvestSector>();
                foreach (var sector in sectors.Response!)
                {
                    var cycles = await cropCycleHandler.GetBySector(sector.Id);
                    // A cycle counts when it started on or before the date and has no end
                    // (MinValue) or ends on or after it. For example, one that ended the day
                    // before is skipped. A null CropVarietyId matches only cycles whose variety is
                    // also null.
                    if (cycles.Response != null && cycles.Response.Where(c => c.StartDate <= date && (c.EndDate == DateTime.MinValue || c.EndDate >= date))
                        .Any(c => c.CropId == CropId && c.CropVarietyId == CropVarietyId))
                    {
                        newData.Add(sector);
                    }
                }

                // Loads overlap when the location is picked again, so only the load of the location
                // still selected fills the list, replacing it at once.
                if (location != SelectedLocation) return;
                Sectors.Clear();
                Sectors.AddRange(newData);
            }
        }
    }

    private async Task LoadLocations()
    {
        Locations.Clear();

        var response = await harvestLocationHandler.Get(false);

        if (response.Success)
        {
            var newData = new List<HarvestLocation>();
            foreach (var location in response.Response!)
            {
                // Checked one location after another; this ordering also keeps the cycle cache
                // from being filled twice.
                if (await LocationContainsCropType(location, CropId, CropVarietyId))
                {
                    newData.Add(location);
                }
            }
            Locations.AddRange(newData);
            // A single matching location is selected for the user, which also updates CanSave.
            if (Locations.Count == 1)
            {
                SelectedLocation = Locations[0];
            }
        }
    }

    private async Task<bool> LocationContainsCropType(HarvestLocation location, string? cropId, string? varietyId)
    {
        // With no crop given, every location qualifies.
        if (cropId == null)
        {
            return true;
        }

        // Very expensive, but at the moment we have only a few location.
        var sectors = await harvestSectorHandler.GetByLocationId(location.Id);

        // Filled only while empty, so if no active cycle exists it is fetched again for the next
        // location. Here "active" means started and not ended, regardless of the active date.
        if (allActiveCropCycles.Count == 0)
        {
            var cyclesResponse = await cropCycleHandler.Get(false);
            allActiveCropCycles.AddRange(cyclesResponse.Response!
                .Where(c => c.StartDate > DateTime.MinValue && c.EndDate == DateTime.MinValue));
        }

        if (sectors.Success)
        {
            var locationSectors = sectors.Response!;
            if (cropId == null) return true;

            // For example, crop A with variety null matches a cycle with crop A, no variety, whose
            // sector belongs to this location.
            var result = allActiveCropCycles.Any(c =>
                c.CropId == cropId &&
                c.CropVarietyId == varietyId &&
                locationSectors.Any(ls => ls.Id == c.SectorId));

            // Falls back to the crop and variety recorded on the sectors themselves when no active
            // cycle matches.
            if (!result)
            {
                result = sectors.Response!.Any(s => s.CropId == cropId && s.CropVarietyId == varietyId);
            }

            return result;
        }

        // A failed sector load drops the location from the list.
        return false;
    }

    internal async Task<WorkOrder?> Save()
    {
        if (CanSave)
        {
            // The label's index becomes the enum value, which matches only while the members'
            // values run 0, 1, 2 in declaration order.
            var selectedRegistrationType = (RegistrationType)RegistrationTypes.IndexOf(UISelectedRegistrationType.Value);

            // Cleared during the save so the bound command can't start a second save at the same
            // time.
            CanSave = false;

            // A passed-in leader id takes priority over a picked one; the person id comes only
            // from a picked leader, so it is null when the id was passed in.
            var order = new WorkOrder()
            {
                SectorId = SelectedSector!.Id,
                Open = true,
                Date = applicationViewState.ActiveDate,
                Created = DateTime.UtcNow,
                AssignedLeaderId = TeamLeaderId ?? SelectedTeamLeader!.AccountId,
                AssignedLeaderPersonId = SelectedTeamLeader?.PersonId,
                RegistrationType = selectedRegistrationType,
                BoxId = BoxId,
                CropCycleId = SelectedSector!.CropCycleId
            };

            // Read before the save; after it, order.Id must be set, because the team's people are
            // added under that id.
            bool isNew = order.Id == null;

            await workOrderService.Save(order, false);

            if (isNew)
            {
                await workOrderPersonHandler.AddTeamPerson(order.Id!);
            }

            // Re-enabled after the save so the popup can be used again.
            CanSave = true;

            return order;
        }

        return null;
    }

    /// <summary>
    /// async void so a selection event can call it without awaiting; the caller gets no task to
    /// await or to catch failures from.
    /// </summary>
    internal async void ReloadSectors()
    {
        await LoadSectors();
    }
}
