/*
 * Serves plant order records through the generic base service with no queries of its own and the
 * base delete setting.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class PlantOrderDataService : BasicDataService<DbModels.Plants.LocalPlantOrder, PlantOrder>, IPlantOrderDataService
	{
		public PlantOrderDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }
	}
}
