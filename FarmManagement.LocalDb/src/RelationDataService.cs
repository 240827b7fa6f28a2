/*
 * Serves relation records through the generic base service with no queries or delete setting of
 * its own.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.DbModels;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
	public class RelationDataService : BasicDataService<LocalRelation, Relation>, IRelationDataService
	{
		public RelationDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
			: base(connection, viewModelBuilder)
		{ }
	}
}
