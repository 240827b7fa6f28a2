/*
 * Stores a harvest order's target, state, day, crop, variety, box and registration type, and
 * converts it to and from HarvestOrder. The day is written as a "yyyy-MM-dd" string and parsed
 * back. The variety field is named CropVarietyId here and VarietyId on the model.
 */
using System;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels;

public class HarvestOrderDbModel : FirebaseModel
{
    public int TargetAmount { get; set; }

    public OrderState State { get; set; }

    /// <summary>
    /// Date only, as "yyyy-MM-dd".
    /// </summary>
    public string Day { get; set; }

    public string CropId { get; set; }

    public string BoxId { get; set; }

    public RegistrationType RegistrationType { get; set; }

    public string CropVarietyId { get; set; }

    internal static HarvestOrderDbModel FromModel(HarvestOrder order)
    {
        var model = new HarvestOrderDbModel
        {
            Day = order.Day.ToString("yyyy-MM-dd"),
            TargetAmount = order.TargetAmount,
            RegistrationType = order.RegistrationType,
            BoxId = order.BoxId,
            CropId = order.CropId,
            CropVarietyId = order.VarietyId,
            State = order.State,
        };
        model.LoadFromModel(order);
        return model;
    }

    internal static HarvestOrder ToModel(HarvestOrderDbModel dbModel)
    {
        var model = new HarvestOrder
        {
            Day = DateTime.Parse(dbModel.Day),
            BoxId = dbModel.BoxId,
            RegistrationType = dbModel.RegistrationType,
            CropId = dbModel.CropId,
            VarietyId = dbModel.CropVarietyId,
            State = dbModel.State,
            TargetAmount = dbModel.TargetAmount,
        };
        // Adds the sync metadata and flags the order as synchronized.
        dbModel.SetToModel(model);
        return model;
    }
}
