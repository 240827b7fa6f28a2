/*
 * Person records use BaseDataHandler with the person local and online services and the employee
 * label, and the class adds local lookups by employee number, unique id and free text. Those
 * lookups catch any exception and return it as Error in a BusinessLayerResponse. Vacation reads
 * and saves go straight to the vacation data service and let exceptions propagate to the caller.
 */
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class PersonDataHandler: BaseDataHandler<Person>
{
    private readonly IPersonDataService personDataService;
    private readonly IPersonVacationDataService personVacationDataService;

    public PersonDataHandler(IPersonOnlineService service, IPersonDataService personDataService, IPersonVacationDataService personVacationDataService, IAuthenticationHandler authenticationHandler , ApplicationViewState applicationViewState, AccessControl accessControl): base(applicationViewState, personDataService, service, authenticationHandler, Strings.Employee)
    {
        this.personDataService = personDataService;
        this.personVacationDataService = personVacationDataService;
    }

    /// <summary>
    /// Unlike the lookups below, this is not wrapped, so a data-service exception reaches the
    /// caller.
    /// </summary>
    public async Task<IEnumerable<PersonVacation>> GetVacations(string personId)
    {
         return await personVacationDataService.GetByPersonId(personId);
    }

    public async Task Save(PersonVacation vacation)
    {
        // Saved through the vacation service only; nothing here sends the vacation to the online
        // service.
        await personVacationDataService.Save(vacation, false);
    }

    public async Task<BusinessLayerResponse<Person>> GetByEmployeeNumber(int employeeNumber)
    {
        try
        {
            // A missing employee is returned as a successful response whose Response is whatever
            // the data service gives back, with no error set.
            var data = await personDataService.GetByEmployeeNumber(employeeNumber);
            return new BusinessLayerResponse<Person>
            {
                Response = data,
            };
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<Person>
            {
                Error = e,
            };
        }
    }
    
    public async Task<BusinessLayerResponse<IEnumerable<Person>>> Search(string text)
    {
        try
        {
            // Search semantics, such as matching and empty text, belong entirely to the person
            // data service.
            var data = await personDataService.Search(text);
            return new BusinessLayerResponse<IEnumerable<Person>>
            {
                Response = data,
            };
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<IEnumerable<Person>>
            {
                Error = e,
            };
        }
    }

    public async Task<BusinessLayerResponse<Person>> GetByUniqueId(string uniqueId)
    {
        try
        {
            var data = await personDataService.GetByUniqueId(uniqueId);
            return new BusinessLayerResponse<Person>()
            {
                Response = data,
            };
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<Person>
            {
                Error = e,
            };
        }
    }
}
