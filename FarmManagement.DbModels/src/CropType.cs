/*
 * SQLite row for a crop type, keeping its varieties as JSON text that defaults to empty.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("CropTypeTable")]
public class CropType : SyncLocalDbItem
{
    public string Name { get; set; } = "";
    public string DefaultBoxId { get; set; } = "";
    public string CropVarietiesJson { get; set; } = "";
}
