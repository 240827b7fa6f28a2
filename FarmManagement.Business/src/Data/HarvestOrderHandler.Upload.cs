using FarmManagement.Models;

namespace FarmManagement.Business.Data;

public partial class HarvestOrderHandler
{
    /// <summary>
    /// Sends the order online and stores the returned order locally as synchronized.
    /// </summary>
    private async Task Upload(HarvestOrder order)
    {
        var saved = await service.Save(order);
        await harvestOrderDataService.Save(saved ?? order, sync: true);
    }
}
