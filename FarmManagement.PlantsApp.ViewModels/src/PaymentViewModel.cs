using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class PaymentViewModel : Payment
{
    public new Observable<string> Amount { get; set; } = new();
    public new Observable<DateTime> Date { get; set; } = new();
    public Observable<bool> Editing { get; set; } = new();

    public PaymentViewModel()
    {
        // The order is saved as its Payment fields, so edits go through to them.
        Amount.Changed += (s, e) => { double.TryParse(Amount.Value, out double amount); base.Amount = amount; };
        Date.Changed += (s, e) => base.Date = Date.Value;
    }
}
