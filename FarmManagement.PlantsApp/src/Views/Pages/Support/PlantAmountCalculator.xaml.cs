/*
 * Amount entry with a bindable Text that mirrors the entry both ways: changes to the bound value
 * are written into the entry, and typing copies the entry back into Text. On construction it loads
 * the non-deleted box types used for plants, appends a fixed "Plant tray" entry and fills the tray
 * picker. A calculator panel takes a tray and a tray count; applying it writes tray Amount times
 * count into the entry, which then flows out through Text.
 */
using FarmManagement.Business.Data;
using FarmManagement.Models;
using FarmManagement.MauiShared;
using System.Linq;

namespace FarmManagement.Plants.Views.Pages.Support;

public partial class PlantAmountCalculator : ContentView
{
    #region BindableProperty

    /// <summary>
    /// Changes to the bound value reach the entry here; the entry's own edits come back through
    /// EntryAmount_TextChanged.
    /// </summary>
    private static void OnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((PlantAmountCalculator)bindable).entryAmount.Text = (string)newValue;
    }

    /// <summary>
    /// TwoWay by default, so typed or calculated amounts flow back to the binding source without
    /// the XAML setting a Mode.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        propertyName: "Text",
        returnType: typeof(string),
        declaringType: typeof(PlantAmountCalculator),
        defaultValue: null,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnTextPropertyChanged);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    #endregion BindableProperty

    /// <summary>
    /// ItemsSource of the picker; CalculateAmountFromTray reads this list by the picker's
    /// SelectedIndex, so the two orders must match.
    /// </summary>
    RangeObservableCollection<BoxType> Trays = new RangeObservableCollection<BoxType>();
    private readonly BoxHandler boxHandler;

    public PlantAmountCalculator()
    {
        InitializeComponent();
        // The handler comes from AppCore because the constructor takes no arguments.
        boxHandler = AppCore.Get<BoxHandler>();
        Init();
        entryAmount.TextChanged += EntryAmount_TextChanged;
    }

    private void EntryAmount_TextChanged(object? sender, TextChangedEventArgs e)
    {
        this.Text = entryAmount.Text;
    }

    /// <summary>
    /// Called from the constructor without awaiting, so the picker stays empty until Get returns;
    /// the Any check stops a second call from filling the list twice.
    /// </summary>
    private async void Init()
    {
        if (!Trays.Any())
        {
            var response = await boxHandler.Get(includeDeleted: false);
            if (response.Response != null)
            {
                Trays.AddRange(response.Response.Where(b => b.UsedFor == BoxUsageType.Plants));
                // Appended after the loaded plant boxes, so index 0 selects the first loaded box
                // when there is one.
                Trays.Add(new BoxType() { Amount = 103, Name = "Plant tray" });

                if (!Trays.Any())
                {
                    openCalculatorButton.IsVisible = false;
                    calculatorLayout.IsVisible = false;
                }

            }
            trayPicker.ItemsSource = Trays;
            trayPicker.SelectedIndex = 0;
        }
    }

    private void CalculateAmountFromTray()
    {
        // An index of -1 means no tray is selected; nothing changes and the calculator panel stays
        // open.
        if (trayPicker.SelectedIndex >= 0)
        {
            var selectedTray = Trays[trayPicker.SelectedIndex];
            var textCount = entryTrayCount.Text;
            // Example: tray Amount 20 and count "6" give entry text "120", whose TextChanged sets
            // Text; a non-numeric count keeps the old amount but still closes the panel.
            if (textCount != null && int.TryParse(textCount, out int count))
            {
                entryAmount.Text = (selectedTray.Amount * count).ToString();
            }
            amountLayout.IsVisible = true;
            openCalculatorButton.IsVisible = true;
            calculatorLayout.IsVisible = false;
        }
    }

    private void button_calculate_clicked(object sender, EventArgs e)
    {
        // Swaps the amount entry and its button for the calculator panel; CalculateAmountFromTray
        // swaps them back.
        openCalculatorButton.IsVisible = false;
        amountLayout.IsVisible = false;
        calculatorLayout.IsVisible = true;
    }

    private void button_applyCalculation_clicked(object sender, EventArgs e)
    {
        CalculateAmountFromTray();
    }
}
