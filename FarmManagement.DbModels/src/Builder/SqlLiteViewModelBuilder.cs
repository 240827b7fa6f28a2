/*
 * Builds the SQLite-side view model factory by registering eighteen converters, one per entity
 * pair, when the factory is constructed. Each builder instance is created here and handed to the
 * base ViewModelFactory through AddBuilder. A new entity pair therefore needs its own line in this
 * constructor to become part of this factory.
 */
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class SqlLiteViewModelBuilder : ViewModelFactory
{
    public SqlLiteViewModelBuilder()
    {
        AddBuilder(new AccountDbViewModelBuilder());
        AddBuilder(new BoxDbViewModelBuilder());
        AddBuilder(new CropCycleDbViewModelBuilder());
        AddBuilder(new HarvestSectorDbViewModelBuilder());
        AddBuilder(new PersonWorkOrderDbViewModelBuilder());
        AddBuilder(new RegistrationDbViewModelBuilder());
        AddBuilder(new WorkOrderDbViewModelBuilder());
        AddBuilder(new PlantSourceDbViewModelBuilder());
        AddBuilder(new PlantOrderDbViewModelBuilder());
        AddBuilder(new StockActionDbViewModelBuilder());
        AddBuilder(new OrderPalletDbViewModelBuilder());
        AddBuilder(new CropTypeDbViewModelBuilder());
        AddBuilder(new ErrorLogDbViewModelBuilder());
        AddBuilder(new PlantShipmentDbViewModelBuilder());
        AddBuilder(new RelationDbViewModelBuilder());
        AddBuilder(new UserSessionDbViewModelBuilder());
        AddBuilder(new BusinessSettingsDbViewModelBuilder());
        AddBuilder(new HarvestLocationDbViewModelBuilder());
    }
}
