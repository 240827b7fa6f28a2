/*
 * Provides a searchable, tickable list of people for picking team members. Search loads all
 * persons once into Persons, each wrapped in a SelectionViewModel carrying a Selected flag, then
 * filters that cached list and refills FilteredPersons for display. Filtering reuses the same
 * wrapper objects, so ticks made under one search survive later searches, and GetSelection reads
 * them back from Persons.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Business.Interfaces;
using FarmManagement.Models;
using FarmManagement.Models.Core;

namespace FarmManagement.Views.PopUps;

/// <summary>
/// Pairs an item with a bindable Selected flag; the setter raises change notification so a bound
/// checkbox stays in sync.
/// </summary>
public class SelectionViewModel<T> : BasicViewModel
{
    private bool selected;

    public bool Selected
    {
        get { return selected; }
        set
        {
            selected = value;
            OnPropertyChanged();
        }
    }

    public required T Item { get; set; }
}

public class AddTeamMemberPopUpViewModel : BasicViewModel
{
    private const string SortByConfigName = "SortWorkersBy";
    private readonly PersonDataHandler employeeDataService;
    private readonly ApplicationViewState applicationViewState;

    private readonly IDevicePreferenceHandler devicePreferenceHandler;

    public List<SelectionViewModel<Person>> Persons { get; set; } = [];

    public RangeObservableCollection<SelectionViewModel<Person>> FilteredPersons { get; set; } = [];

    public AddTeamMemberPopUpViewModel(PersonDataHandler employeeDataService, ApplicationViewState applicationViewState, IDevicePreferenceHandler devicePreferenceHandler)
    {
        this.employeeDataService = employeeDataService;
        this.applicationViewState = applicationViewState;
        this.devicePreferenceHandler = devicePreferenceHandler;
        IsLoaded = true;
    }

    internal async void Search(string text, bool myLocationOnly, bool includeInactive)
    {
        // IsLoaded stays false while the fetch and filtering run, and is set back to true only at
        // the end.
        IsLoaded = false;
        FilteredPersons.Clear();

        IEnumerable<SelectionViewModel<Person>>? result = null;

        if (!Persons.Any())
        {
            var employeesResult = await employeeDataService.Get(false);
            // A search started meanwhile (fast typing) may have filled it already.
            if (!Persons.Any())
                Persons.AddRange(employeesResult.Response.Select(p => new SelectionViewModel<Person>() { Item = p }));
        }

        var currentUserId = applicationViewState.CurrentUserProfile.Id;
        // Leaves out the current user, and leaves out inactive persons unless includeInactive is
        // set.
        result = Persons.Where(p => p.Item.Id != currentUserId && (!p.Item.IsInactive || includeInactive));

        // When the current user has no location, the location filter is skipped rather than
        // leaving an empty list.
        if (myLocationOnly && applicationViewState.CurrentUserProfile.LocationId != null)
        {
            result = result.Where(r => r.Item.LocationId == applicationViewState.CurrentUserProfile.LocationId);
        }

        if (!string.IsNullOrEmpty(text))
        {
            // Numeric text picks at most one person, by employee number or UniqueId; for example
            // "42" never matches a name containing "42".
            if (int.TryParse(text, out var employeeNumber))
            {
                var employee = result.FirstOrDefault(p => p.Item.EmployeeNumber == employeeNumber || p.Item.UniqueId == text);
                result = employee != null ? [employee] : [];
            }
            else
            {
                // Name and e-mail are lowercased, so the search text is too.
                text = text.ToLower();
                result = result.Where(p => (p.Item.FirstName?.ToLower().Contains(text) == true ||
                                            p.Item.LastName?.ToLower().Contains(text) == true ||
                                            p.Item.Email?.ToLower().Contains(text) == true));
            }
        }

        
        var models = new List<SelectionViewModel<Person>>{};
        // Ticked persons that the filter removed are added back, so a selection stays visible and
        // can be unticked whatever is typed.
        models.AddRange(Persons.Where( p=> p != null && !result.Contains(p) && p.Selected is true));
        models.AddRange(result.Where(p => p != null));

        // With no stored preference the default is Name, so sorting by number happens only when
        // "Number" was saved.
        if (devicePreferenceHandler.Get(SortByConfigName, nameof(WorkersSortBy.Name)) == nameof(WorkersSortBy.Number))
        {
            models = models.OrderBy(p => p?.Item?.EmployeeNumber ?? 0).ToList();
        }
        else
        {
            models = models.OrderBy(p => p?.Item?.Name ?? "").ToList();
        }

        // Searches overlap while the first fetch runs, so the list is replaced at once.
        FilteredPersons.Clear();
        FilteredPersons.AddRange(models);
        IsLoaded = true;
    }

    internal IEnumerable<Person> GetSelection()
    {
        // Includes ticked persons that are not in the current filtered view.
        return Persons.Where(p => p.Selected).Select(p => p.Item);
    }
}
