/*
 * SQLite row for business settings that reuses the model type and adds DatabaseId as a key
 * aliasing Id.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("BusinessSettingsTable")]
public class BusinessSettings : FarmManagement.Models.BusinessSettings, ILocalDbItem
{
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }
}
