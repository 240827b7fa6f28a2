/*
 * Holds a box type's name, priority, weight and usage in the Firebase record shape, and converts
 * it to and from Models.BoxType. The record's Weight and the model's Amount are the same value
 * under different names.
 */
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels;

public class BoxType : FirebaseModel
{
    public string Name { get; set; } = "";

    public int Priority { get; set; }

    /// <summary>
    /// Becomes the model's Amount in ToModel and is read back from Amount in FromModel.
    /// </summary>
    public int Weight { get; set; }

    public BoxUsageType UsedFor { get; set; }

    public static Models.BoxType ToModel(BoxType box)
    {
        var model = new Models.BoxType
        {
            Amount = box.Weight,
            Name = box.Name,
            Priority = box.Priority,
            UsedFor = box.UsedFor
        };
        // Runs after the copy to add Id, ChangedBy, Timestamp and IsDeleted, and to flag the model
        // as synchronized.
        box.SetToModel(model);
        return model;
    }

    public static BoxType FromModel(Models.BoxType box)
    {
        var model = new BoxType
        {
            Weight = box.Amount,
            Name = box.Name,
            Priority = box.Priority,
            UsedFor = box.UsedFor,
        };
        model.LoadFromModel(box);
        return model;
    }
}
