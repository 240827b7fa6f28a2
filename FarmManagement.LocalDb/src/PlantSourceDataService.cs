/*
 * Serves plant source records through the generic base service and adds a lookup of the sources
 * whose parent is a given identifier.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class PlantSourceDataService : BasicDataService<LocalPlantSource, PlantSource>, IPlantSourceDataService
	{
		public PlantSourceDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }

		/// <summary>
		/// Hands the base predicate lookup an exact equality test on ParentId, which returns the
		/// direct children of parentId.
		/// </summary>
		public async Task<IEnumerable<PlantSource>> GetByParent(string parentId)
		{
			return await GetByPredicate(s => s.ParentId == parentId);
		}
	}
}
