/*
 * Adapts HarvestOrderDbModel's static ToModel and FromModel conversions to the builder interface,
 * wrapping each result in an already completed task so the mapping runs synchronously on the
 * caller's thread.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class HarvestOrderDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<HarvestOrderDbModel, HarvestOrder>
    {
        public Task<HarvestOrder> BuildModel(HarvestOrderDbModel d)
        {
            return Task.FromResult(HarvestOrderDbModel.ToModel(d));
        }

        public Task<HarvestOrderDbModel> BuildViewModel(HarvestOrder d)
        {
            return Task.FromResult(HarvestOrderDbModel.FromModel(d));
        }
    }
}
