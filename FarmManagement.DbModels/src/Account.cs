/*
 * Local SQLite row for a user account in AccountTable, with its key and sync fields inherited from
 * SyncLocalDbItem.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("AccountTable")]
public class Account : SyncLocalDbItem
{
    public bool IsAdmin { get; set; }
    public bool IsPickerTeamLeader { get; set; }
    public bool IsWarehouseManager { get; set; }
    public bool IsFieldManager { get; set; }
    public bool IsHr { get; set; }
    public bool HandlesPlants { get; set; }
    public bool HandlesFruit { get; set; }
    public string PersonId { get; set; } = "";
    public string Email { get; set; } = "";
    public string AuthId { get; set; } = "";
    /// <summary>
    /// JSON array of strings, written and read by AccountDbViewModelBuilder; empty when none are
    /// stored.
    /// </summary>
    public string Favourites { get; set; } = "";
}
