/*
 * Vacation data service that adds a lookup of all vacations for one person. It uses the base
 * GetByPredicate, passing false for includeDeleted.
 */
using System;
using System.Collections.Generic;
using PersonVacationDataModel = FarmManagement.DbModels.PersonVacation;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;
using System.Threading.Tasks;

namespace FarmManagement.LocalDb.Services
{
    public class PersonVacationDataService : BasicDataService<PersonVacationDataModel, PersonVacation>, IPersonVacationDataService
    {
        public PersonVacationDataService(DatabaseConnection connection) : base(connection)
        {
        }

        public async Task<IEnumerable<PersonVacation>> GetByPersonId(string personId)
        {
            return await this.GetByPredicate(v => v.PersonId == personId, false);
        }
    }
}
