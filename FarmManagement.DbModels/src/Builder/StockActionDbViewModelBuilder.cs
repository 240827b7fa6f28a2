/*
 * Converts stock movements between LocalStockAction and StockAction by copying eight fields:
 * amount, action, person, date, plant source, reference id, reference type and stock type. Each
 * direction ends with its base helper.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;

namespace FarmManagement.DbModels.Builder;

public class StockActionDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<LocalStockAction, StockAction>
{
    public async Task<StockAction> BuildModel(LocalStockAction d)
    {
        // Both initializers list the same eight properties. A property added to only one of them
        // is dropped in that direction.
        var model = new StockAction
        {
            Amount = d.Amount,
            Action = d.Action,
            ByPersonId = d.ByPersonId,
            Date = d.Date,
            PlantSourceId = d.PlantSourceId,
            ReferenceId = d.ReferenceId,
            ReferenceType = d.ReferenceType,
            StockType = d.StockType
        };

        SetSyncProperties(model, d);

        return model;
    }

    public async Task<LocalStockAction> BuildViewModel(StockAction d)
    {
        var model = new LocalStockAction
        {
            Amount = d.Amount,
            Action = d.Action,
            ByPersonId = d.ByPersonId,
            Date = d.Date,
            PlantSourceId = d.PlantSourceId,
            ReferenceId = d.ReferenceId,
            ReferenceType = d.ReferenceType,
            StockType = d.StockType
        };

        SetDbProperties(model, d);

        return model;
    }
}
