/*
 * Holds a user account's role flags, favourites and links to a person and auth identity in the
 * Firebase record shape, and converts it to and from Models.Account. ToModel copies the fields and
 * then calls SetToModel to carry over the sync metadata. FromModel copies the fields and then
 * calls LoadFromModel. The role named picker team leader here is the field team leader in the
 * model.
 */
using System.Collections.Generic;
using System.Linq;

namespace FarmManagement.Firebase.DbModels;

public class Account : FirebaseModel
{
    /// <summary>
    /// Backing field for Email; it holds the lowercased value.
    /// </summary>
    private string authEmail;

    public bool IsAdmin { get; set; }

    public bool IsPickerTeamLeader { get; set; }

    public bool IsWarehouseManager { get; set; }

    public bool IsFieldManager { get; set; }

    public List<string> Favourites { get; set; } = new();

    public string PersonId { get; set; }

    public string Email { get => authEmail?.ToLower(); set => authEmail = value?.ToLower(); }

    public string AuthId { get; set; }

    public bool IsHr { get; set; }

    public bool HandlesPlants { get; set; }

    public bool HandlesFruit { get; set; }

    internal static Models.Account ToModel(Account account)
    {
        var model = new Models.Account()
        {
            AuthId = account.AuthId,
            Email = account.Email,
            Favourites = account.Favourites?.ToArray(),
            PersonId = account.PersonId,
            IsAdmin = account.IsAdmin,
            IsFieldManager = account.IsFieldManager,
            IsFieldTeamLeader = account.IsPickerTeamLeader,
            IsWarehouseManager = account.IsWarehouseManager,
            HandlesFruit = account.HandlesFruit,
            HandlesPlants = account.HandlesPlants,
            IsHr = account.IsHr,
        };
        // Must run after the copy so Id, ChangedBy, IsDeleted and a long Timestamp reach the
        // model, which is then marked as synchronized.
        account.SetToModel(model);
        return model;
    }

    internal static Account FromModel(Models.Account account)
    {
        var model = new Account
        {
            AuthId = account.AuthId,
            Email = account.Email,
            Favourites = account.Favourites?.ToList()
        };
        model.PersonId = account.PersonId;
        model.IsAdmin = account.IsAdmin;
        model.IsFieldManager = account.IsFieldManager;
        // Reverse of the role mapping in ToModel.
        model.IsPickerTeamLeader = account.IsFieldTeamLeader;
        model.HandlesPlants = account.HandlesPlants;
        model.HandlesFruit = account.HandlesFruit;
        model.IsWarehouseManager = account.IsWarehouseManager;
        model.IsHr = account.IsHr;
        // Copies Id, Timestamp, IsDeleted and ChangedBy from the model onto the record.
        model.LoadFromModel(account);
        return model;
    }
}
