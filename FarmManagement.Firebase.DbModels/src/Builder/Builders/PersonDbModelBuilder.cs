/*
 * Maps people between the Firebase.DbModels.Person and FarmManagement.Models.Person types field by
 * field, then lets SetToModel or LoadFromModel finish each result. Both methods are async without
 * any await, so callers get an already completed task.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class PersonDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<FarmManagement.Firebase.DbModels.Person, FarmManagement.Models.Person>
    {
        public async Task<FarmManagement.Models.Person> BuildModel(Firebase.DbModels.Person d)
        {
            // A property added to either Person type is not carried across unless it is added to
            // this initializer and to the matching one in BuildViewModel.
            var result = new FarmManagement.Models.Person
            {
                Email = d.Email,
                EmployeeNumber = d.EmployeeNumber,
                Employer = d.Employer,
                FirstName = d.FirstName,
                IsInactive = d.IsInactive,
                LastName = d.LastName,
                LocationId = d.LocationId,
                ProfilePicture = d.ProfilePicture,
                UniqueId = d.UniqueId,
            };
            // Called last, so any value it assigns on the result wins over the copied ones.
            d.SetToModel(result);
            return result;
        }

        public async Task<FarmManagement.Firebase.DbModels.Person> BuildViewModel(FarmManagement.Models.Person d)
        {
            var result = new FarmManagement.Firebase.DbModels.Person
            {
                Email = d.Email,
                EmployeeNumber = d.EmployeeNumber,
                Employer = d.Employer,
                FirstName = d.FirstName,
                IsInactive = d.IsInactive,
                LastName = d.LastName,
                LocationId = d.LocationId,
                ProfilePicture = d.ProfilePicture,
                UniqueId = d.UniqueId,
            };
            result.LoadFromModel(d);
            return result;
        }
    }
}
