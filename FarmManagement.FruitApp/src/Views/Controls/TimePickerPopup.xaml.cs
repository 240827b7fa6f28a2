/*
 * Shows a popup that asks a question and returns a time of day chosen with a time picker. The
 * confirm button closes it with the picked time, and the close button or a background tap closes
 * it without a value.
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

public class TimePickerPopupViewModel : BasicViewModel
{
    internal const string NothingKey = "0";

    private string question;
    public string Question { get => question; set { question = value; OnPropertyChanged(); } }
    public ObservableCollection<KeyValuePair<string, string>> Values { get; set; } = new();

    public void Initialize(string question)
    {
        Question = question;
    }
}

public partial class TimePickerPopup : AwaitablePopupPage
{
    private readonly TimePickerPopupViewModel model;

    public TimePickerPopup(TimePickerPopupViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;
        CloseWhenBackgroundIsClicked = true;
    }

    public void Initialize(string question)
    {
        model.Initialize(question);
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // A time of exactly zero (00:00) is not accepted, so picking midnight and confirming
        // leaves the popup open.
        if (itemPicker.Time != TimeSpan.Zero && itemPicker.Time > TimeSpan.MinValue)
            Close(itemPicker.Time);
    }

    /// <summary>
    /// Closes without a value, the same result as tapping the background.
    /// </summary>
    private void Close_Clicked(object sender, EventArgs e)
    {
        Close();
    }
}
