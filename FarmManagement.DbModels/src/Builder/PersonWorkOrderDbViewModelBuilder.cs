/*
 * Converts work records between the local database PersonWorkOrder and Models.PersonWorkOrder by
 * copying the same nine fields in each direction. After the copy, BuildModel calls the base helper
 * SetSyncProperties and BuildViewModel calls SetDbProperties, so anything those helpers write
 * overrides the initializer.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models;

namespace FarmManagement.DbModels.Builder;

/// <summary>
/// The unqualified name PersonWorkOrder resolves to the type in the enclosing
/// FarmManagement.DbModels namespace before the imported FarmManagement.Models one. That is why the
/// model side has to be written as Models.PersonWorkOrder.
/// </summary>
public class PersonWorkOrderDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<PersonWorkOrder, Models.PersonWorkOrder>
{
    public async Task<Models.PersonWorkOrder> BuildModel(PersonWorkOrder dbModel)
    {
        var result = new Models.PersonWorkOrder
        {
            Date = dbModel.Date,
            End = dbModel.End,
            HoursWorked = dbModel.HoursWorked,
            IsTeam = dbModel.IsTeam,
            Kg = dbModel.Kg,
            PersonId = dbModel.PersonId,
            Score = dbModel.Score,
            Start = dbModel.Start,
            WorkOrderId = dbModel.WorkOrderId
        };

        SetSyncProperties(result, dbModel);

        return result;
    }

    public async Task<PersonWorkOrder> BuildViewModel(Models.PersonWorkOrder model)
    {
        var result = new PersonWorkOrder
        {
            Date = model.Date,
            End = model.End,
            HoursWorked = model.HoursWorked,
            IsTeam = model.IsTeam,
            Kg = model.Kg,
            PersonId = model.PersonId,
            Score = model.Score,
            Start = model.Start,
            WorkOrderId = model.WorkOrderId
        };

        SetDbProperties(result, model);

        return result;
    }
}
