/*
 * Maps harvest registrations between RegistrationDbModel and Registration. Each record ties a
 * quantity and a type to several related records by id. Both directions copy the same eleven
 * properties before SetToModel or LoadFromModel runs, and return a completed task.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class RegistrationDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<RegistrationDbModel, Registration>
    {
        public Task<Registration> BuildModel(RegistrationDbModel dbModel)
        {
            // Ids are copied without checking that the records they point to exist. Date and Time
            // stay as two separate values and are not combined.
            var result = new Registration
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

            dbModel.SetToModel(result);

            return Task.FromResult(result);
        }

        public Task<RegistrationDbModel> BuildViewModel(Registration model)
        {
            var result = new RegistrationDbModel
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

            // Runs after the copy, so it can override any value set in the initializer above.
            result.LoadFromModel(model);

            return Task.FromResult(result);
        }
    }
}
