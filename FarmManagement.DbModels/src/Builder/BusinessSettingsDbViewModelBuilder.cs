/*
 * Converts business settings between the SQLite row and the shared model by copying every field
 * inline, including the sync fields that other builders copy through the base helpers. The row
 * type derives from the model type, so both sides carry the same properties.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class BusinessSettingsDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<BusinessSettings, FarmManagement.Models.BusinessSettings>
{
    public async Task<FarmManagement.Models.BusinessSettings> BuildModel(BusinessSettings settings)
    {
        // Returns a new model object rather than the row itself, even though the row is already a
        // model subtype.
        return new FarmManagement.Models.BusinessSettings
        {
            Timestamp = settings.Timestamp,
            ChangedBy = settings.ChangedBy,
            DefaultRegistrationType = settings.DefaultRegistrationType,
            Id = settings.Id,
            IsDeleted = settings.IsDeleted,
            IsSynchronized = settings.IsSynchronized,
            Name = settings.Name
        };
    }

    /// <summary>
    /// Assigning Id also sets DatabaseId, the table key, because the row aliases one to the other.
    /// </summary>
    public async Task<BusinessSettings> BuildViewModel(FarmManagement.Models.BusinessSettings settings)
    {
        return new BusinessSettings
        {
            Timestamp = settings.Timestamp,
            ChangedBy = settings.ChangedBy,
            DefaultRegistrationType = settings.DefaultRegistrationType,
            Id = settings.Id,
            IsDeleted = settings.IsDeleted,
            IsSynchronized = settings.IsSynchronized,
            Name = settings.Name
        };
    }
}
