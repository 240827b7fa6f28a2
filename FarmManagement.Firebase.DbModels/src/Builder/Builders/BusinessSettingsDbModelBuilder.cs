/*
 * Converts business settings between the Firebase record and Models.BusinessSettings. Each
 * direction copies the name and the default registration type, then passes the sync metadata
 * through SetToModel or LoadFromModel.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.Firebase.DbModels.Builder.Builders;

public class BusinessSettingsDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<BusinessSettings, Models.BusinessSettings>
{
    public async Task<Models.BusinessSettings> BuildModel(BusinessSettings d)
    {
        var model = new Models.BusinessSettings
        {
            DefaultRegistrationType = d.DefaultRegistrationType,
            Name = d.Name
        };
        // Adds Id, ChangedBy, IsDeleted and a long Timestamp, and flags the model as synchronized.
        d.SetToModel(model);
        return model;
    }

    public async Task<BusinessSettings> BuildViewModel(Models.BusinessSettings d)
    {
        var model = new BusinessSettings
        {
            Name = d.Name,
            DefaultRegistrationType = d.DefaultRegistrationType
        };
        // Copies Id, Timestamp, IsDeleted and ChangedBy back onto the record.
        model.LoadFromModel(d);
        return model;
    }
}
