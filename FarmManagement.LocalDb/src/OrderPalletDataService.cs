/*
 * Serves order pallet records through the generic base service and adds a query for the pallets
 * created during one calendar day.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class OrderPalletDataService : BasicDataService<LocalOrderPallet, OrderPallet>, IOrderPalletDataService
	{
		public OrderPalletDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }

		/// <summary>
		/// The window is half-open, from midnight up to the next midnight. For 14:30, lowLimit is
		/// 00:00 that day and highLimit is 00:00 the next day, so 23:59:59 is included and the next
		/// midnight is not. The limits are computed outside the lambda, so the predicate compares
		/// against fixed captured values.
		/// </summary>
		public async Task<IEnumerable<OrderPallet>> GetForDate(DateTime date)
		{
			var highLimit = date.Date.AddDays(1);
			var lowLimit = date.Date;
			return await GetByPredicate(o => o.Created >= lowLimit && o.Created < highLimit);
		}
	}
}
