/*
 * Exposes Account.ToModel and Account.FromModel through IViewModelBuilder. The methods are async
 * but never await, so each conversion finishes synchronously.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.Firebase.DbModels.Builder.Builders;

public class AccountDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<Account, Models.Account>
{
    public async Task<Models.Account> BuildModel(Account d)
    {
        return DbModels.Account.ToModel(d);
    }

    public async Task<Account> BuildViewModel(Models.Account d)
    {
        return DbModels.Account.FromModel(d);
    }
}
