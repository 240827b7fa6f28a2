/*
 * SQLite row reusing the Person model, keyed by DatabaseId aliasing Id.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("PersonTable")]
public class Person : FarmManagement.Models.Person, ILocalDbItem
{
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }
}
