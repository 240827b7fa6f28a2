/*
 * Adapts WorkOrderDbModel's static ToModel and FromModel to the builder interface. It returns
 * completed tasks, so both methods are plain synchronous conversions behind an asynchronous
 * signature.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class WorkOrderDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<WorkOrderDbModel, WorkOrder>
    {
        public Task<WorkOrder> BuildModel(WorkOrderDbModel d)
        {
            return Task.FromResult(WorkOrderDbModel.ToModel(d));
        }

        public Task<WorkOrderDbModel> BuildViewModel(WorkOrder d)
        {
            return Task.FromResult(WorkOrderDbModel.FromModel(d));
        }
    }
}
