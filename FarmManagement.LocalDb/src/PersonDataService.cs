/*
 * Person data service that maps people to and from database rows by hand and stores the model's
 * UniqueId as DatabaseId. It adds a lookup by employee number, a lookup by unique id, and a text
 * search over first name, last name and email. These three query the table directly through
 * Database.Table() and apply no IsDeleted filter of their own.
 */
using System;
using System.Collections.Generic;
using PersonDataModel = FarmManagement.DbModels.Person;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace FarmManagement.LocalDb.Services
{
    public class PersonDataService : BasicDataService<PersonDataModel, Person>, IPersonDataService
    {
        public PersonDataService(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns the first person with this employee number, or null when none matches; if
        /// several people share the number, the database decides which one comes first.
        /// </summary>
        public async Task<Person> GetByEmployeeNumber(int Id)
        {
            return await (await this.Database.Table()).FirstOrDefaultAsync(p => p.EmployeeNumber == Id);
        }

        public async Task<IEnumerable<Person>> Search(string match)
        {
            // Stored names and match are both lowercased, so the search ignores capitals; SQLite's
            // lower() folds A to Z alone, so the match is folded the same way. An empty match
            // returns every person whose first name, last name or email is not null.
            match = match == null ? null : string.Concat(match.Select(c => c >= 'A' && c <= 'Z' ? char.ToLowerInvariant(c) : c));
            return await (await this.Database.Table()).Where(p => 
            (p.FirstName != null && p.FirstName.ToLower().Contains(match)) || 
            (p.LastName != null && p.LastName.ToLower().Contains(match)) ||
            (p.Email != null && p.Email.ToLower().Contains(match))
            ).ToListAsync();
        }

        public override async Task<Person> GetModel(PersonDataModel dbModel)
        {
            // The row's DatabaseId becomes the model's UniqueId, and GetDbModel writes it back the
            // same way, so the id survives a save and reload.
            return new Person()
            {
                Email = dbModel.Email,
                FirstName = dbModel.FirstName,
                LastName = dbModel.LastName,
                EmployeeNumber = dbModel.EmployeeNumber,
                UniqueId = dbModel.DatabaseId,
                Employer = dbModel.Employer,
                Id = dbModel.Id,
                IsDeleted = dbModel.IsDeleted,
                IsSynchronized = dbModel.IsSynchronized,
                LocationId = dbModel.LocationId,
                IsInactive = dbModel.IsInactive,
                ProfilePicture = dbModel.ProfilePicture
            };
        }

        public override async Task<PersonDataModel> GetDbModel(Person model)
        {
            // Mirrors GetModel field for field: a field added to one and not the other is lost on
            // a save and reload.
            return new PersonDataModel()
            {
                Email = model.Email,
                FirstName = model.FirstName,
                LastName = model.LastName,
                EmployeeNumber = model.EmployeeNumber,
                DatabaseId = model.UniqueId,
                Employer = model.Employer,
                Id = model.Id,
                IsDeleted = model.IsDeleted,
                IsSynchronized = model.IsSynchronized,
                LocationId = model.LocationId,
                IsInactive = model.IsInactive,
                ProfilePicture = model.ProfilePicture
            };
        }

        /// <summary>
        /// Matches on DatabaseId, the stored form of UniqueId, and returns null when no row has
        /// that id.
        /// </summary>
        public async Task<Person?> GetByUniqueId(string uniqueId)
        {
            return await (await this.Database.Table()).FirstOrDefaultAsync(p => p.DatabaseId == uniqueId);
        }
    }
}
