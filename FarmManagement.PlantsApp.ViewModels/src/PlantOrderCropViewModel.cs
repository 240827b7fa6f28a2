/*
 * Wraps a PlantOrderCrop for editing: the constructor copies its crop ids, amount and price into
 * observables, and each read of Model writes them back into that same instance and returns it.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class PlantOrderCropViewModel : BasicViewModel
{
    private readonly PlantOrderCrop model;

    public Observable<CropType> Crop { get; set; } = new();
    public Observable<CropVariety> CropVariety { get; set; } = new();
    public Observable<int> Amount { get; set; } = new();
    public Observable<double> Price { get; set; } = new();

    public PlantOrderCrop Model
    {
        get
        {
            // A null crop or variety selection stores a null id here rather than throwing.
            model.Crop = new CropIdentifier { CropId = Crop.Value?.Id, CropVarietyId = CropVariety.Value?.Id };
            model.Amount = Amount.Value;
            model.Price = Price.Value;
            return model;
        }
    }

    public PlantOrderCropViewModel(PlantOrderCrop model)
    {
        this.model = model;
        // These crop objects carry only the Id; their other fields keep their defaults.
        Crop.Value = new CropType { Id = model.Crop.CropId };
        CropVariety.Value = new CropVariety { Id = model.Crop.CropVarietyId };
        Amount.Value = model.Amount;
        Price.Value = model.Price;
    }
}
