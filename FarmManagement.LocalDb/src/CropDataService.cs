/*
 * Stores crop types and maps their plain fields with AutoMap. Each type's list of varieties is
 * kept in the database model as one JSON string. Deletion is turned off by overriding the base
 * AllowDelete flag.
 */
using System;
using System.Collections.Generic;
using CropTypeDataModel = FarmManagement.DbModels.CropType;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;
using System.Text.Json;
using FarmManagement.Core.Mapper;
using System.Threading.Tasks;

namespace FarmManagement.LocalDb.Services
{
    public class CropDataService : BasicDataService<CropTypeDataModel, CropType>, ICropDataService
    {
        public CropDataService(DatabaseConnection connection) : base(connection)
        {
        }


        public override bool AllowDelete
        {
            get { return false; }
        }

        public override async Task<CropType> GetModel(CropTypeDataModel dbModel)
        {
            var result = AutoMap.Map<CropType, CropTypeDataModel>(dbModel);
            // Varieties are read only when the stored JSON is non-empty; otherwise CropVarieties
            // stays as AutoMap set it.
            if (result != null && !string.IsNullOrEmpty(dbModel.CropVarietiesJson))
            {
                // JSON that fails to parse is ignored, so the crop is still returned with
                // CropVarieties left as mapped.
                try
                {
                    result.CropVarieties = JsonSerializer.Deserialize<List<CropVariety>>(dbModel.CropVarietiesJson);
                }
                catch (Exception)
                {


                }
            }
            return result;
        }

        public override async Task<CropTypeDataModel> GetDbModel(CropType model)
        {
            var result = AutoMap.Map<CropTypeDataModel, CropType>(model);
            // A null CropVarieties serializes to the JSON text null, which GetModel reads back as
            // a null list.
            result.CropVarietiesJson = JsonSerializer.Serialize(model.CropVarieties);
            return result;
        }
    }
}
