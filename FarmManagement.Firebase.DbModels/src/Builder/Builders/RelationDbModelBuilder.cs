/*
 * Maps relations between Firebase.DbModels.Plants.Relation and
 * FarmManagement.Models.Plants.Relation. It copies Name and the IsSelf flag by hand, then calls
 * SetToModel or LoadFromModel on the result.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class RelationDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<Firebase.DbModels.Plants.Relation, FarmManagement.Models.Plants.Relation>
    {
        public async Task<FarmManagement.Models.Plants.Relation> BuildModel(Firebase.DbModels.Plants.Relation d)
        {
            var result = new FarmManagement.Models.Plants.Relation
            {
                IsSelf = d.IsSelf,
                Name = d.Name,
            };
            // Runs after the initializer, so it can overwrite Name or IsSelf. The async methods
            // never await and complete synchronously.
            d.SetToModel(result);
            return result;
        }

        public async Task<Firebase.DbModels.Plants.Relation> BuildViewModel(FarmManagement.Models.Plants.Relation d)
        {
            var result = new Firebase.DbModels.Plants.Relation
            {
                IsSelf = d.IsSelf,
                Name = d.Name,
            };
            result.LoadFromModel(d);
            return result;
        }
    }
}
