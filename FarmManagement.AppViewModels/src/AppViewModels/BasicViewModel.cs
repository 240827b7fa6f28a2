/*
 * Base view model holding a load flag, a title and a list position, with each setter raising
 * change notification through the inherited OnPropertyChanged. Automation ids come from the
 * runtime type name, so each derived type gets its own. Derived types can call SetProperty to
 * store a value and notify only when it differs.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.MauiExtensions;

namespace FarmManagement.AppViewModels;

public class BasicViewModel : PropertyChangedViewModel, IIndexable
{

    private bool isLoaded;
    private string title;
    private int index;

    public bool IsLoaded
    {
        get => isLoaded;
        set
        {
            isLoaded = value;
            OnPropertyChanged(nameof(IsLoaded));
        }
    }


    public string AutomationId => GetType().Name;

    /// <summary>
    /// For a derived type named FieldViewModel at index 3 this yields "FieldViewModel_3".
    /// </summary>
    public string BoundAutomationId => GetType().Name + "_" +  index.ToString();

    public int Index
    {
        get => index;
        set
        {
            index = value;
            OnPropertyChanged(nameof(Index));
            OnPropertyChanged(nameof(AutomationId));
            // BoundAutomationId is computed from index, so bindings must be told to re-read it
            // whenever the index changes.
            OnPropertyChanged(nameof(BoundAutomationId));
        }
    }

    public string Title
    {
        get => title;
        set
        {
            title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public virtual void Disappearing()
    {
    }

    protected bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        if (object.Equals(storage, value))
            return false;

        storage = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
