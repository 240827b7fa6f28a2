/*
 * Serves crop cycle records through the generic base service, forbids deleting them, and adds a
 * lookup of the cycles in one sector.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class CropCycleDataService : BasicDataService<DbModels.CropCycle, CropCycle>, ICropCycleDataService
	{
		public override bool AllowDelete => false;

		public CropCycleDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }

		/// <summary>
		/// Hands the base predicate lookup an exact equality test on SectorId.
		/// </summary>
		public async Task<IEnumerable<CropCycle>> GetBySector(string sectorId)
		{
			return await GetByPredicate(s => s.SectorId == sectorId);
		}
	}
}
