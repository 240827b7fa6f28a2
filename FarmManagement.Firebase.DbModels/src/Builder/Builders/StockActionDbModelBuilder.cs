/*
 * Maps stock movements between the Plants storage StockAction and
 * FarmManagement.Models.Plants.StockAction. Each record carries an amount for a plant source, what
 * kind of action it was, who made it and when, and a typed reference id. All eight values are
 * copied by name, then SetToModel or LoadFromModel is called.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Models;
using FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class StockActionDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<FarmManagement.Firebase.DbModels.Plants.StockAction, FarmManagement.Models.Plants.StockAction>
    {
        public async Task<FarmManagement.Models.Plants.StockAction> BuildModel(Firebase.DbModels.Plants.StockAction d)
        {
            // Amount is copied unchanged, with no sign or range check against Action or StockType.
            var result = new FarmManagement.Models.Plants.StockAction
            {
                Amount = d.Amount,
                PlantSourceId = d.PlantSourceId,
                StockType = d.StockType,
                Action = d.Action,
                ByPersonId = d.ByPersonId,
                Date = d.Date,
                ReferenceId = d.ReferenceId,
                ReferenceType = d.ReferenceType,
            };
            d.SetToModel(result);
            return result;
        }

        public async Task<Firebase.DbModels.Plants.StockAction> BuildViewModel(FarmManagement.Models.Plants.StockAction d)
        {
            var result = new Firebase.DbModels.Plants.StockAction
            {
                Amount = d.Amount,
                PlantSourceId = d.PlantSourceId,
                StockType = d.StockType,
                Action = d.Action,
                ByPersonId = d.ByPersonId,
                Date = d.Date,
                ReferenceId = d.ReferenceId,
                ReferenceType = d.ReferenceType,
            };
            // Called last, so anything it assigns overrides the copied values.
            result.LoadFromModel(d);
            return result;
        }
    }
}
