/*
 * Serves plant shipping actions through the generic base service and adds a query for the actions
 * shipped within one calendar day.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class PlantShippingActionDataService : BasicDataService<LocalPlantShippingAction, PlantShippingAction>, IPlantShippingActionDataService
	{
		public PlantShippingActionDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }

		/// <summary>
		/// The window is half-open on ShippedDate, [date.Date, date.Date + 1 day). A call at 09:00
		/// covers 00:00 that day up to, but not including, 00:00 the next day.
		/// </summary>
		public async Task<IEnumerable<PlantShippingAction>> GetForDate(DateTime date)
		{
			var highLimit = date.Date.AddDays(1);
			var lowLimit = date.Date;
			return await GetByPredicate(o => o.ShippedDate >= lowLimit && o.ShippedDate < highLimit);
		}
	}
}
