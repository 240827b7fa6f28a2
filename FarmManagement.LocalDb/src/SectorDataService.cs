/*
 * Serves harvest sector records through the generic base service, forbids deleting them, and adds
 * a lookup of the sectors at one location.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class SectorDataService : BasicDataService<DbModels.HarvestSector, HarvestSector>, ISectorDataService
	{
		public override bool AllowDelete => false;

		public SectorDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }

		/// <summary>
		/// Hands the base predicate lookup an exact equality test on LocationId.
		/// </summary>
		public async Task<IEnumerable<HarvestSector>> GetByLocationId(string locationId)
		{
			return await GetByPredicate(s => s.LocationId == locationId);
		}
	}
}
