/*
 * Exposes BoxType.ToModel and BoxType.FromModel through IViewModelBuilder. The methods are async
 * without awaits, so each returns an already finished task.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.Firebase.DbModels.Builder.Builders;

public class BoxDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<BoxType, Models.BoxType>
{
    public async Task<Models.BoxType> BuildModel(BoxType d)
    {
        return DbModels.BoxType.ToModel(d);
    }

    public async Task<BoxType> BuildViewModel(Models.BoxType d)
    {
        return DbModels.BoxType.FromModel(d);
    }
}
