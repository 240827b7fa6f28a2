/*
 * Sets up the ViewModelFactory base with one converter for each Firebase record type as soon as it
 * is constructed. Each registered builder pairs a stored record type with its domain model, so
 * callers convert through this single factory.
 */
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.Firebase.DbModels.Builder;

public class FirebaseViewModelBuilder : ViewModelFactory
{
    public FirebaseViewModelBuilder()
    {
        AddBuilder(new Builders.AccountDbModelBuilder());
        AddBuilder(new Builders.CanBeSynchronisedDbModelBuilder());
        AddBuilder(new Builders.BoxDbModelBuilder());
        AddBuilder(new Builders.CropCycleDbModelBuilder());
        AddBuilder(new Builders.BusinessSettingsDbModelBuilder());
        AddBuilder(new Builders.CropTypeDbModelBuilder());
        AddBuilder(new Builders.HarvestLocationDbModelBuilder());
        AddBuilder(new Builders.HarvestOrderDbModelBuilder());
        AddBuilder(new Builders.WorkOrderDbModelBuilder());
        AddBuilder(new Builders.PersonWorkOrderDbModelBuilder());
        AddBuilder(new Builders.RegistrationDbModelBuilder());
        AddBuilder(new Builders.SectorStatisticsDbModelBuilder());
        AddBuilder(new Builders.HarvestSectorDbModelBuilder());
        AddBuilder(new Builders.PersonDbModelBuilder());
        AddBuilder(new Builders.ErrorLogModelBuilder());
        AddBuilder(new Builders.OrderPalletDbModelBuilder());
        AddBuilder(new Builders.PlantshippingActionDbModelBuilder());
        // This is the one builder that receives the factory itself, and it is registered while the
        // constructor is still adding the others.
        AddBuilder(new Builders.PlantOrderDbModelBuilder(this));
        AddBuilder(new Builders.PlantOrderCropDbModelBuilder());
        AddBuilder(new Builders.StockActionDbModelBuilder());
        AddBuilder(new Builders.PlantSourceDbModelBuilder());
        AddBuilder(new Builders.RelationDbModelBuilder());
    }
}
