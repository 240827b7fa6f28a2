/*
 * Maps harvest locations between the Firebase.DbModels and FarmManagement.Models types. Name is
 * copied explicitly, then SetToModel on the stored object, or LoadFromModel on the new one, is
 * applied to the result, which is returned as a completed task.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class HarvestLocationDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<Firebase.DbModels.HarvestLocation, FarmManagement.Models.HarvestLocation>
    {
        public Task<FarmManagement.Models.HarvestLocation> BuildModel(Firebase.DbModels.HarvestLocation d)
        {
            var result = new FarmManagement.Models.HarvestLocation
            {
                Name = d.Name,
            };
            // Called after the initializer, so anything SetToModel writes overrides Name.
            d.SetToModel(result);
            return Task.FromResult(result);
        }

        public Task<Firebase.DbModels.HarvestLocation> BuildViewModel(FarmManagement.Models.HarvestLocation d)
        {
            var result = new Firebase.DbModels.HarvestLocation
            {
                Name = d.Name,
            };
            result.LoadFromModel(d);
            return Task.FromResult(result);
        }
    }
}
