/*
 * SQLite row reusing the HarvestOrder model, with DatabaseId as a key aliasing Id.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("HarvestOrderTable")]
public class HarvestOrder : FarmManagement.Models.HarvestOrder, ILocalDbItem
{
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }
}
