/*
 * Backs a pop-up for editing a work registration's amount and time. SetRegistration loads a
 * registration and fills the bound properties. Each time Amount is set, its setter calls
 * AmountChanged, which updates AmountEntered and AllowsComma. Every property setter raises
 * OnPropertyChanged so the view refreshes.
 */
#nullable enable
using System.Collections.ObjectModel;
using FarmManagement.AppViewModels;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Views.PopUps.Work;

public class WorkEditRegistrationPopUpViewModel : BasicViewModel
{
    public bool AmountEntered
    {
        get => amountEntered;
        set
        {
            amountEntered = value;
            OnPropertyChanged(nameof(AmountEntered));
        }
    }

    public string? Amount
    {
        get => amount;
        set
        {
            amount = value;
            OnPropertyChanged(nameof(Amount));
            AmountChanged();
        }
    }

    public bool AllowsComma
    {
        get => allowsComma;
        set
        {
            allowsComma = value;
            OnPropertyChanged(nameof(AllowsComma));
        }
    }

    public TimeSpan Time
    {
        get => time;
        set
        {
            time = value;
            OnPropertyChanged(nameof(Time));
        }
    }

    public bool RegistrationTypeAllowsComma { get; private set; }

    /// <summary>
    /// Text that does not parse, such as an empty string, leaves AmountEntered unchanged. "0"
    /// parses to zero and makes it false, while "3" makes it true. Parsing uses the current
    /// culture.
    /// </summary>
    private void AmountChanged()
    {
        if (double.TryParse(Amount, out var amountValue))
            AmountEntered = (amountValue != 0);
        // A comma is offered only while a kilogram amount is non-empty and has no comma yet, so
        // at most one decimal separator can be typed; for any other type AllowsComma stays false.
        AllowsComma = RegistrationTypeAllowsComma && Amount?.Length > 0 && !Amount.Contains(',');
    }

    internal void SetRegistration(Registration ctx)
    {
        Registration = ctx;
        // This must be set before Amount is assigned below, because the Amount setter runs
        // AmountChanged, which reads this flag.
        RegistrationTypeAllowsComma = (ctx.RegistrationType == RegistrationType.Kilogram);
        // A fresh NumberFormatInfo with a comma separator means 2.5 is written as "2,5" whatever
        // the current culture is.
        var provider = new System.Globalization.NumberFormatInfo();
        provider.NumberDecimalDigits = 2;
        provider.NumberDecimalSeparator = ",";
        Amount = ctx.Amount.ToString(provider);
        Time = ctx.Time;
    }

    bool amountEntered;
    private readonly IPersonOnlineService employeeDataService;
    public string? AmountIndicatorLabel
    {
        get => amountIndicatorLabel;
        set
        {
            amountIndicatorLabel = value;
            OnPropertyChanged(nameof(AmountIndicatorLabel));
        }
    }
    public bool IsCorrection
    {
        get => isCorrection;
        set
        {
            isCorrection = value;
            OnPropertyChanged(nameof(IsCorrection));
        }
    }

    /// <summary>
    /// Holds null until SetRegistration is called, so anything reading it must run after that call.
    /// </summary>
    public Registration Registration { get; private set; } = null!;

    string? amount;
    string? amountIndicatorLabel;
    bool allowsComma;
    bool isCorrection;
    TimeSpan time;
    public ObservableCollection<Person> TeamList { get; set; } = new ObservableCollection<Person>();
    public WorkEditRegistrationPopUpViewModel(IPersonOnlineService employeeDataService)
    {
        this.employeeDataService = employeeDataService;
    }
}
