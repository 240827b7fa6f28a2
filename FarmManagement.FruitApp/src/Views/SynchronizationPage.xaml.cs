/*
 * Holds the synchronization page and its view model, whose AutoRestart option is on unless a
 * caller sets it off.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core.Language;

namespace FarmManagement.Views;

public class SynchronizationPageViewModel : BasicViewModel
{
    public bool AutoRestart { get; set; } = true;
}

public partial class SynchronizationPage : ContentPage
{
    public event EventHandler? Done;


    public SynchronizationPage()
    {
        InitializeComponent();
    }

    internal void SetActivity(string message) { }
}
