/*
 * Adapts SectorStatisticsDbModel's static ToModel and FromModel to the builder interface. Each
 * call converts synchronously and is wrapped in a completed task, so any exception from the
 * conversion is thrown before a task is returned.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class SectorStatisticsDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<SectorStatisticsDbModel, SectorStatistics>
    {
        public Task<SectorStatistics> BuildModel(SectorStatisticsDbModel d)
        {
            return Task.FromResult(SectorStatisticsDbModel.ToModel(d));
        }

        public Task<SectorStatisticsDbModel> BuildViewModel(SectorStatistics d)
        {
            return Task.FromResult(SectorStatisticsDbModel.FromModel(d));
        }
    }
}
