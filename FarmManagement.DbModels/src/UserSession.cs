/*
 * SQLite row reusing the UserSession model, stored in SessionTable and keyed by DatabaseId
 * aliasing Id.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("SessionTable")]
public class UserSession : FarmManagement.Models.UserSession, ILocalDbItem
{
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }
}
