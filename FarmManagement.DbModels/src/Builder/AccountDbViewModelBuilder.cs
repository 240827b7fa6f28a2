/*
 * Converts accounts between the local SQLite row and the shared model in both directions. Each
 * method copies the role flags and identity strings field by field and turns Favourites between a
 * JSON string and a string array. It then finishes with a base helper that copies the Id,
 * deletion, sync, timestamp and author fields.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class AccountDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<Account, FarmManagement.Models.Account>
{
    public async Task<FarmManagement.Models.Account> BuildModel(Account account)
    {
        // The model's IsFieldTeamLeader pairs with the row's IsPickerTeamLeader, so a rename on
        // either side must update both methods.
        var result = new FarmManagement.Models.Account
        {
            AuthId = account.AuthId,
            Email = account.Email,
            PersonId = account.PersonId,
            IsAdmin = account.IsAdmin,
            IsFieldManager = account.IsFieldManager,
            IsFieldTeamLeader = account.IsPickerTeamLeader,
            IsWarehouseManager = account.IsWarehouseManager,
            HandlesFruit = account.HandlesFruit,
            HandlesPlants = account.HandlesPlants,
            IsHr = account.IsHr
        };
        // An empty column leaves Favourites unset; otherwise text such as ["a","b"] becomes a
        // two-element array.
        if (!string.IsNullOrEmpty(account.Favourites))
        {
            result.Favourites = System.Text.Json.JsonSerializer.Deserialize<string[]>(account.Favourites);
        }
        SetSyncProperties(result, account);
        return result;
    }

    public async Task<Account> BuildViewModel(FarmManagement.Models.Account account)
    {
        var result = new Account
        {
            AuthId = account.AuthId,
            Email = account.Email,
            PersonId = account.PersonId,
            IsAdmin = account.IsAdmin,
            IsFieldManager = account.IsFieldManager,
            IsPickerTeamLeader = account.IsFieldTeamLeader,
            IsWarehouseManager = account.IsWarehouseManager,
            HandlesFruit = account.HandlesFruit,
            HandlesPlants = account.HandlesPlants,
            IsHr = account.IsHr
        };
        // A null array keeps the column's empty-string default; an empty array is stored as [].
        if (account.Favourites != null)
        {
            result.Favourites = System.Text.Json.JsonSerializer.Serialize(account.Favourites);
        }
        SetDbProperties(result, account);
        return result;
    }
}
