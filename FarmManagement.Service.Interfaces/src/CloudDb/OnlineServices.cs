/*
 * Most interfaces here bind a synchronizable model type to its cloud service through the generic
 * change-and-save contract; some add a GetRaw that takes no arguments.
 */
using FarmManagement.Models;

namespace FarmManagement.Service.Interfaces.CloudDb;

public interface IAccountOnlineService : IBasicOnlineService<Account> { }

public interface IBoxOnlineService : IBasicOnlineService<BoxType> { }

public interface IBusinessSettingsOnlineService : IBasicOnlineService<BusinessSettings> { }

public interface ICropCycleOnlineService : IBasicOnlineService<CropCycle> { }

public interface ICropOnlineService : IBasicOnlineService<CropType> { }

public interface IErrorLogOnlineService : IBasicOnlineService<ErrorLog> { }

public interface IHarvestLocationOnlineService : IBasicOnlineService<HarvestLocation> { }

public interface IHarvestOrderOnlineService : IBasicOnlineService<HarvestOrder>
{
    /// <summary>
    /// Unlike GetChanges, takes no time window; this variant returns a read-only collection while
    /// the work order ones return sequences.
    /// </summary>
    Task<IReadOnlyCollection<HarvestOrder>> GetRaw();
}

public interface IHarvestSectorOnlineService : IBasicOnlineService<HarvestSector> { }

public interface IPersonOnlineService : IBasicOnlineService<Person> { }

public interface IWorkOrderOnlineService : IBasicOnlineService<WorkOrder>
{
    Task<IEnumerable<WorkOrder>> GetRaw();
}

public interface IWorkOrderPersonOnlineService : IBasicOnlineService<PersonWorkOrder>
{
    Task<IEnumerable<PersonWorkOrder>> GetRaw();
}

public interface IWorkOrderRegistrationOnlineService : IBasicOnlineService<Registration>
{
    Task<IEnumerable<Registration>> GetRaw();
}

/// <summary>
/// Both of these interfaces have no members.
/// </summary>
public interface ISyncStateDataService { }

public interface ISectorStatisticService { }
