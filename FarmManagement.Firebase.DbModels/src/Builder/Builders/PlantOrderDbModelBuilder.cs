/*
 * Maps plant orders, including their nested crop lines, between the Plants storage PlantOrder and
 * FarmManagement.Models.Plants.PlantOrder. Top-level fields are copied by hand. Each crop is then
 * converted one at a time through the generic BuildModel or BuildViewModel of the injected
 * FirebaseViewModelBuilder.
 */
using FarmManagement.Core.ViewBuilder;
using System;
using System.Threading.Tasks;
using FarmManagement.Firebase.DbModels.Plants;
using System.Linq;
using FarmManagement.Models;
using FarmManagement.Models.Plants;
using FarmManagement.Firebase.DbModels.Builder;
using PlantOrderCropModel = FarmManagement.Models.Plants.PlantOrderCrop;
using PlantOrder = FarmManagement.Firebase.DbModels.Plants.PlantOrder;
namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class PlantOrderDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<PlantOrder, FarmManagement.Models.Plants.PlantOrder>
    {
        /// <summary>
        /// Used only for the per-crop conversions, and supplied through the single constructor.
        /// </summary>
        private readonly FirebaseViewModelBuilder firebaseViewModelBuilder;

        public PlantOrderDbModelBuilder(FirebaseViewModelBuilder firebaseViewModelBuilder)
        {
            this.firebaseViewModelBuilder = firebaseViewModelBuilder;
        }

        public async Task<FarmManagement.Models.Plants.PlantOrder> BuildModel(PlantOrder d)
        {
            var result = new FarmManagement.Models.Plants.PlantOrder()
            {
                CreatedDate = d.CreatedDate,
                Payments = d.Payments,
                DeliveryDate = d.DeliveryDate,
                RelationId = d.RelationId,
            };

            d.SetToModel(result);

            // A null Crops gives an empty array rather than null, and crops whose mapping returns
            // null are dropped. For example, three crops where one maps to null give a two-element
            // array. Order is kept because each await finishes before the next crop starts.
            var crops = new System.Collections.Generic.List<PlantOrderCropModel>();
            if (d.Crops != null)
            {
                foreach (var item in d.Crops)
                {
                    var mappedCrop = await firebaseViewModelBuilder.BuildModel<PlantOrderCropModel, Firebase.DbModels.Plants.PlantOrderCrop>(item);
                    if (mappedCrop != null)
                    {
                        crops.Add(mappedCrop);
                    }
                }
            }

            // Crops is always replaced here, so a value SetToModel put there is overwritten.
            result.Crops = crops.ToArray();

            return result;
        }

        public async Task<PlantOrder> BuildViewModel(FarmManagement.Models.Plants.PlantOrder d)
        {
            var result = new PlantOrder
            {
                CreatedDate = d.CreatedDate,
                Payments = d.Payments,
                DeliveryDate = d.DeliveryDate,
                RelationId = d.RelationId,
            };

            result.LoadFromModel(d);

            // Mirrors BuildModel: a null Crops becomes an empty array, and crops that map to null
            // are skipped.
            var crops = new System.Collections.Generic.List<Firebase.DbModels.Plants.PlantOrderCrop>();
            if (d.Crops != null)
            {
                foreach (var item in d.Crops)
                {
                    var mappedCrop = await firebaseViewModelBuilder.BuildViewModel<Firebase.DbModels.Plants.PlantOrderCrop, PlantOrderCropModel>(item);
                    if (mappedCrop != null)
                    {
                        crops.Add(mappedCrop);
                    }
                }
            }

            result.Crops = crops.ToArray();

            return result;
        }


    }
}
