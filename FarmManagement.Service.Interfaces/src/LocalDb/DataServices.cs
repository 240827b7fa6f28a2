/*
 * Local database contracts, one per model, each extending the shared base data service with the
 * lookups that model needs. Single-item lookups differ in nullability: GetByAuthIdAsync,
 * GetByPersonId and GetByUniqueId declare nullable results, while GetByEmployeeNumber and
 * GetLastChangedForLeader do not.
 */
using FarmManagement.Models;
using FarmManagement.Models.Plants;

namespace FarmManagement.Service.Interfaces.LocalDb;

public interface IAccountDataService : IBaseDataService<Account>
{
    Task<Account?> GetByAuthIdAsync(string authId);
    Task<Account?> GetByPersonId(string personId);
    Task<IEnumerable<Account>> GetPickerTeamLeaders();
}

public interface IBoxDataService : IBaseDataService<BoxType> { }

public interface IBusinessSettingsDataService : IBaseDataService<BusinessSettings> { }

public interface ICropCycleDataService : IBaseDataService<CropCycle>
{
    Task<IEnumerable<CropCycle>> GetBySector(string sectorId);
}

public interface ICropDataService : IBaseDataService<CropType> { }

public interface IErrorLogDataService : IBaseDataService<ErrorLog>
{
    Task Destroy(ErrorLog model);
}

public interface IHarvestLocationDataService : IBaseDataService<HarvestLocation> { }

public interface IHarvestOrderDataService : IBaseDataService<HarvestOrder>
{
    /// <summary>
    /// includeDeleted defaults to false, so callers that omit it ask for deleted orders to be left
    /// out.
    /// </summary>
    Task<IEnumerable<HarvestOrder>> Get(DateTime date, bool includeDeleted = false);
}

public interface IOrderPalletDataService : IBaseDataService<OrderPallet>
{
    /// <summary>
    /// Pallets are looked up by a single date.
    /// </summary>
    Task<IEnumerable<OrderPallet>> GetForDate(DateTime date);
}

public interface IPersonDataService : IBaseDataService<Person>
{
    Task<Person> GetByEmployeeNumber(int Id);
    Task<Person?> GetByUniqueId(string uniqueId);
    Task<IEnumerable<Person>> Search(string match);
}

public interface IPersonVacationDataService : IBaseDataService<PersonVacation>
{
    /// <summary>
    /// Vacations are listed per person id.
    /// </summary>
    Task<IEnumerable<PersonVacation>> GetByPersonId(string personId);
}

public interface IPlantOrderDataService : IBaseDataService<PlantOrder> { }

public interface IPlantShippingActionDataService : IBaseDataService<PlantShippingAction> { }

public interface IPlantSourceDataService : IBaseDataService<PlantSource>
{
    Task<IEnumerable<PlantSource>> GetByParent(string parentId);
}

/// <summary>
/// Totals come back as doubles in two measures, kg and amount, each reachable by work order and
/// person ids, a PersonWorkOrder object or its id, with kg also by order and by work order alone.
/// </summary>
public interface IRegistrationDataService : IBaseDataService<Registration>
{
    Task<double> GetKgForOrder(string id);
    Task<double> GetKgForWorkOrder(string id);
    Task<double> GetKgForPersonAndWorkOrder(string workOrderId, string personId);
    Task<double> GetKgForPersonWorkOrder(PersonWorkOrder personWorkOrder);
    Task<double> GetAmountForPersonAndWorkOrder(string workOrderId, string personId);
    Task<double> GetAmountForPersonWorkOrder(PersonWorkOrder personWorkOrder);
    Task<IEnumerable<Registration>> GetWithDate(DateTime dateTime);
    Task<double> GetKgByPersonWorkOrderId(string personWorkOrderId);
    Task<double> GetAmountByPersonWorkOrderId(string personWorkOrderId);
    Task<IEnumerable<Registration>> GetByPersonWorkOrderId(string personWorkOrderId);
    Task<IEnumerable<Registration>> GetByWorkOrderId(string id);
}

public interface IRelationDataService : IBaseDataService<Relation> { }

public interface ISectorDataService : IBaseDataService<HarvestSector>
{
    /// <summary>
    /// Sectors can be listed by location id.
    /// </summary>
    Task<IEnumerable<HarvestSector>> GetByLocationId(string locationId);
}

public interface IStockActionDataService : IBaseDataService<StockAction>
{
    /// <summary>
    /// Takes a single id with no stock type filter.
    /// </summary>
    Task<IEnumerable<StockAction>> GetByReference(string id);
    /// <summary>
    /// Source and date lookups both filter by StockType, so plant and sprout actions are asked for
    /// separately.
    /// </summary>
    Task<IEnumerable<StockAction>> GetBySource(string sourceId, StockType type);
    Task<IEnumerable<StockAction>> GetForDate(DateTime date, StockType type);
}

/// <summary>
/// Work orders can be fetched by harvest order, by leader and day, by date or date range, by
/// sector, or as the latest for a sector.
/// </summary>
public interface IWorkOrderDataService : IBaseDataService<WorkOrder>
{
    Task<IEnumerable<WorkOrder>> GetByHarvestOrderId(string id);
    Task<IEnumerable<WorkOrder>> GetByLeaderId(string personId, DateTime day);
    Task<IEnumerable<WorkOrder>> GetUnfinishedByLeaderId(string personId);
    Task<IEnumerable<WorkOrder>> GetWithDate(DateTime dateTime);
    Task<IEnumerable<WorkOrder>> GetWithDate(DateTime startDate, DateTime? endDate);
    Task<IEnumerable<WorkOrder>> GetWithDateForSector(DateTime startDay, DateTime? endDay, string sectorId);
    Task<IEnumerable<WorkOrder>> GetLatest(string sectorId);
    Task<WorkOrder> GetLastChangedForLeader(Account leader);
    /// <summary>
    /// includeDeleted defaults to false here as in the harvest order lookup.
    /// </summary>
    Task<IEnumerable<WorkOrder>> Get(DateTime start, DateTime end, bool includeDeleted = false);
}

public interface IWorkOrderPersonDataService : IBaseDataService<PersonWorkOrder>
{
    /// <summary>
    /// Returns a read-only collection, unlike the other queries here, which return sequences.
    /// </summary>
    Task<IReadOnlyCollection<PersonWorkOrder>> Get(DateTime start, DateTime end);
    Task<IEnumerable<PersonWorkOrder>> GetByWorkOrderId(string workOrderId);
    Task<IEnumerable<PersonWorkOrder>> GetActiveForPerson(string personId);
    Task<IEnumerable<PersonWorkOrder>> GetActive(DateTime date);
    /// <summary>
    /// Both bounds are optional and default to null.
    /// </summary>
    Task<IEnumerable<PersonWorkOrder>> GetLastMonthsByPersonId(string personId, DateTime? from = null, DateTime? untill = null);
}
