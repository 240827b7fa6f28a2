namespace FarmManagement.Views.PopUps;

/// <summary>
/// Values of the SortWorkersBy preference that SortingPreferencesPopup stores.
/// </summary>
public enum WorkersSortBy
{
    Name,
    Number
}
