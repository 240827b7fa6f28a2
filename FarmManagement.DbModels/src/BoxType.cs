/*
 * SQLite row for a box type in BoxTypeTable, holding name, priority, usage and weight.
 */
using FarmManagement.Models;
using SQLite;

namespace FarmManagement.DbModels;

[Table("BoxTypeTable")]
public class BoxType : SyncLocalDbItem
{
    /// <summary>
    /// Same Id alias and key as SyncLocalDbItem, declared again here.
    /// </summary>
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }

    public string Name { get; set; } = "";
    public int Priority { get; set; }
    public BoxUsageType UsedFor { get; set; }
    public int Weight { get; set; }

}
