/*
 * Base for synchronizable Firebase records, holding Id, timestamp, deletion flag and ChangedBy.
 * SetToModel writes these onto a domain model.
 */
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels;

public class FirebaseModel : ApplicationVersionDbModel
{
    public string Id { get; set; }

    /// <summary>
    /// Typed as object; SetToModel carries it into the model only when it holds a long.
    /// </summary>
    public object Timestamp { get; set; }

    public bool IsDeleted { get; set; }

    public string ChangedBy { get; set; }

    public void SetToModel(CanBeSyncronized model)
    {
        model.Id = Id;
        model.ChangedBy = ChangedBy;
        // Any other value, including null, leaves the model's Timestamp as it was.
        if (Timestamp is long timestamp)
            model.Timestamp = timestamp;
        model.IsDeleted = IsDeleted;
        // Anything built from a stored record counts as synchronized.
        model.IsSynchronized = true;
    }
}
