/*
 * SQLite row reusing the ErrorLog model, keyed by DatabaseId aliasing Id.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("ErrorLogTable")]
public class ErrorLog : FarmManagement.Models.ErrorLog, ILocalDbItem
{
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }
}
