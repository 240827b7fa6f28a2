/*
 * Maps registrations between the local database Registration and Models.Registration by copying
 * eleven fields one to one in both directions, including the box, sector, person, work order and
 * harvest order links. The unqualified name Registration resolves to the type in the enclosing
 * FarmManagement.DbModels namespace before the imported FarmManagement.Models, which is why the
 * model side is written as Models.Registration.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models;

namespace FarmManagement.DbModels.Builder;

public class RegistrationDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<Registration, Models.Registration>
{
    public async Task<Models.Registration> BuildModel(Registration dbModel)
    {
        var result = new Models.Registration
        {
            Amount = dbModel.Amount,
            BoxId = dbModel.BoxId,
            Date = dbModel.Date,
            EstimatedKg = dbModel.EstimatedKg,
            HarvestOrderId = dbModel.HarvestOrderId,
            PersonId = dbModel.PersonId,
            PersonWorkOrderId = dbModel.PersonWorkOrderId,
            RegistrationType = dbModel.RegistrationType,
            SectorId = dbModel.SectorId,
            Time = dbModel.Time,
            WorkOrderId = dbModel.WorkOrderId
        };

        // Called after the copy, so the base helper's values take precedence over the initializer
        // for any property both of them set.
        SetSyncProperties(result, dbModel);

        return result;
    }

    public async Task<Registration> BuildViewModel(Models.Registration model)
    {
        var result = new Registration
        {
            Amount = model.Amount,
            BoxId = model.BoxId,
            Date = model.Date,
            EstimatedKg = model.EstimatedKg,
            HarvestOrderId = model.HarvestOrderId,
            PersonId = model.PersonId,
            PersonWorkOrderId = model.PersonWorkOrderId,
            RegistrationType = model.RegistrationType,
            SectorId = model.SectorId,
            Time = model.Time,
            WorkOrderId = model.WorkOrderId
        };

        SetDbProperties(result, model);

        return result;
    }
}
