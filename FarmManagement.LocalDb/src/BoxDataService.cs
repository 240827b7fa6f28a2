/*
 * Serves box type records from the local database through the generic base service and its
 * connection and view model builder.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class BoxDataService : BasicDataService<DbModels.BoxType, BoxType>, IBoxDataService
	{
		/// <summary>
		/// This property is never assigned, so it reads as false and box types cannot be deleted.
		/// </summary>
		public override bool AllowDelete { get; }

		public BoxDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{
		}
	}
}
