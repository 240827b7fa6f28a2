/*
 * Maps a person's time and output on a work order between PersonWorkOrderDbModel and
 * PersonWorkOrder. Both directions copy the same nine properties, then call SetToModel or
 * LoadFromModel, and return Task.FromResult instead of using async.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class PersonWorkOrderDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<PersonWorkOrderDbModel, PersonWorkOrder>
    {
        public Task<PersonWorkOrder> BuildModel(PersonWorkOrderDbModel dbModel)
        {
            var result = new PersonWorkOrder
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

            // Runs after the copy, so it can replace any copied value on the result. HoursWorked,
            // Kg and Score pass through unchanged and are not recomputed from Start and End.
            dbModel.SetToModel(result);

            return Task.FromResult(result);
        }

        public Task<PersonWorkOrderDbModel> BuildViewModel(PersonWorkOrder model)
        {
            var result = new PersonWorkOrderDbModel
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

            // Same order in reverse: properties first, then LoadFromModel on the new storage
            // object.
            result.LoadFromModel(model);

            return Task.FromResult(result);
        }
    }
}
