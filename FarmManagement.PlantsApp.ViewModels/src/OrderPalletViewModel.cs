/*
 * Adds a selection flag for the view to an OrderPallet.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class OrderPalletViewModel : OrderPallet
{
    public Observable<bool> IsSelected { get; set; } = new();
}
