/*
 * SQLite row reusing the PersonVacation model, keyed by DatabaseId aliasing Id.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("PersonVacationTable")]
public class PersonVacation : FarmManagement.Models.PersonVacation, ILocalDbItem
{
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }
}
