/*
 * Cloud service contracts for the plant models, each only the generic change-and-save operations
 * with no additions.
 */
using FarmManagement.Models.Plants;

namespace FarmManagement.Service.Interfaces.CloudDb.Plants;

public interface IOrderPalletOnlineService : IBasicOnlineService<OrderPallet> { }

public interface IPlantOrderOnlineService : IBasicOnlineService<PlantOrder> { }

public interface IPlantShippingActionOnlineService : IBasicOnlineService<PlantShippingAction> { }

public interface IPlantSourceOnlineService : IBasicOnlineService<PlantSource> { }

public interface IRelationOnlineService : IBasicOnlineService<Relation> { }

public interface IStockActionOnlineService : IBasicOnlineService<StockAction> { }
