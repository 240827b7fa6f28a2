/*
 * Shows a popup that asks a question and lets the user pick one entry from a key/value list, with
 * a "None" entry placed first. The view model holds the question and the entries that the picker
 * shows. Choosing an entry closes the popup and returns the entry's key, or returns no result for
 * "None".
 */
using CommunityToolkit.Maui.Behaviors;
using FarmManagement.AppViewModels;
using FarmManagement.Core.Language;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.Models;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.MauiShared.Resources.Icons;
using Mopups.Services;
using System.Collections.ObjectModel;

namespace FarmManagement.Views.Controls;

public class ListPickerPopupViewModel : BasicViewModel
{
    /// <summary>
    /// Key of the prepended "None" entry. Any supplied item with this key also closes the popup
    /// without a result.
    /// </summary>
    internal const string NothingKey = "0";

    private string question;
    public string Question { get => question; set { question = value; OnPropertyChanged(); } }
    public ObservableCollection<KeyValuePair<string, string>> Values { get; set; } = new();

    /// <summary>
    /// Adds to Values without clearing it first. For two supplied items the list becomes "None",
    /// item1, item2.
    /// </summary>
    public void Initialize(string question, IEnumerable<KeyValuePair<string, string>> workOrders)
    {
        Question = question;

        Values.Add(new KeyValuePair<string, string>(NothingKey, Strings.None));
        foreach (var workOrder in workOrders)
        {
            Values.Add(workOrder);
        }
    }


}

public partial class ListPickerPopup : AwaitablePopupPage
{
    public WorkOrderReadView? WorkOrderInfo { get; set; }
    private readonly ListPickerPopupViewModel model;

    public ListPickerPopup(ListPickerPopupViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;
        CloseWhenBackgroundIsClicked = true;
    }

    public void Initialize(string question, IEnumerable<KeyValuePair<string, string>> items)
    {
        // The handler is detached while entries are filled, so a selection change raised during
        // filling cannot close the popup early.
        itemPicker.SelectedIndexChanged -= Picker_SelectedIndexChanged;
        model.Initialize(question, items);
        itemPicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
    }

    private void Picker_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (itemPicker.SelectedItem is KeyValuePair<string, string> item)
        {
            // An entry whose key is empty is ignored, and the popup stays open.
            if (item.Key == ListPickerPopupViewModel.NothingKey)
            {
                Close();
            }
            else if (item.Key != string.Empty)
            {
                Close(item.Key);
            }
        }
    }
}
