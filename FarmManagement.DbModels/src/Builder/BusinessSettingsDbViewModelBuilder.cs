using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class BusinessSettingsDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<BusinessSettings, FarmManagement.Models.BusinessSettings>
{
    public async Task<FarmManagement.Models.BusinessSettings> BuildModel(BusinessSettings account)
    {
        return new FarmManagement.Models.BusinessSettings
        {
            Timestamp = account.Timestamp,
            ChangedBy = account.ChangedBy,
            DefaultRegistrationType = account.DefaultRegistrationType,
            Id = account.Id,
            IsDeleted = account.IsDeleted,
            IsSynchronized = account.IsSynchronized,
            Name = account.Name
        };
    }

    public async Task<BusinessSettings> BuildViewModel(FarmManagement.Models.BusinessSettings account)
    {
        return new BusinessSettings
        {
            Timestamp = account.Timestamp,
            ChangedBy = account.ChangedBy,
            DefaultRegistrationType = account.DefaultRegistrationType,
            Id = account.Id,
            IsDeleted = account.IsDeleted,
            IsSynchronized = account.IsSynchronized,
            Name = account.Name
        };
    }
}
