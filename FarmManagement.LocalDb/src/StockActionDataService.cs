/*
 * Serves stock action records through the generic base service and adds three filters: by
 * reference, by plant source and stock type, and by stock type within one calendar day.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class StockActionDataService : BasicDataService<LocalStockAction, StockAction>, IStockActionDataService
	{
		public StockActionDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }

		public async Task<IEnumerable<StockAction>> GetByReference(string id)
		{
			return await GetByPredicate(o => o.ReferenceId == id);
		}

		/// <summary>
		/// The stock types are compared by their numeric enum values, so an action must match both
		/// the source and the type.
		/// </summary>
		public async Task<IEnumerable<StockAction>> GetBySource(string sourceId, StockType type)
		{
			return await GetByPredicate(o => o.PlantSourceId == sourceId && (int)o.StockType == (int)type);
		}

		/// <summary>
		/// The same half-open day window, [midnight, next midnight), is applied to Date and
		/// combined with the stock type test. A time of 18:45 still covers the whole day from
		/// 00:00.
		/// </summary>
		public async Task<IEnumerable<StockAction>> GetForDate(DateTime date, StockType type) 
		{
			var highLimit = date.Date.AddDays(1);
			var lowLimit = date.Date;
			return await GetByPredicate(o => (int)o.StockType == (int)type && o.Date >= lowLimit && o.Date < highLimit);
		}
	}
}
