/*
 * Holds one team leader row for the main page: a person Id used for matching, a display name that
 * raises change notifications, and an observable last-change time.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core.DotNetExtensions;

namespace FarmManagement.Views.Pages;

public class PickerChangeDateViewModel : BasicViewModel
{
    private string name;
    private string date;

    public string Id { get; set; }

    public string Name
    {
        get => name;
        set
        {
            name = value;
            OnPropertyChanged();
        }
    }

    public Observable<System.DateTime> DateTime { get; set; } = new Observable<System.DateTime>();

    public PickerChangeDateViewModel()
    {
    }
}
