using FarmManagement.Core.Mapper;

namespace FarmManagement.LocalDb.Services
{
    public partial class BasicDataService<DbT, ModelT>
    {
        /// <summary>
        /// Tries ViewModelBuilder first, then the row itself when it is a ModelT, then an
        /// AutoMapper map from DbT to ModelT. A null row returns default.
        /// </summary>
        public virtual async Task<ModelT> GetModel(DbT dbModel)
        {
            if (dbModel == null)
                return default;

            ModelT model = default;
            try
            {
                if (ViewModelBuilder != null)
                    model = await ViewModelBuilder.BuildModel<ModelT, DbT>(dbModel);
            }
            catch (Exception) { }
            model ??= dbModel as ModelT ?? AutoMap.Map<ModelT, DbT>(dbModel);
            return model;
        }

        public async Task<bool> Save(ModelT model, bool sync = false)
        {
            return await Save(new List<ModelT> { model }, sync);
        }
    }
}
