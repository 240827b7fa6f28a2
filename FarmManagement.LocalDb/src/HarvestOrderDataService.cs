/*
 * Harvest order data service that adds a lookup of orders by calendar day, filtered through the
 * base GetByPredicate. It maps orders to database models by hand, one field at a time, and reads
 * them back through the base GetModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using HarvestOrderDataModel = FarmManagement.DbModels.HarvestOrder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
    public class HarvestOrderDataService : BasicDataService<HarvestOrderDataModel, HarvestOrder>, IHarvestOrderDataService
    {
        public HarvestOrderDataService(DatabaseConnection connection) : base(connection)
        {
        }

        public async Task<IEnumerable<HarvestOrder>> Get(DateTime date, bool includeDeleted = false)
        {
            // Drops the time of day, so 2 p.m. on a date matches only orders whose Day is stored
            // as midnight of that date.
            var day = date.Date;
            return await GetByPredicate(d => d.Day == day, includeDeleted);
        }

        public override async Task<HarvestOrderDataModel> GetDbModel(HarvestOrder model)
        {
            // Fields not listed here are left at their defaults in the database model, so a new
            // order field must be added here too.
            return new HarvestOrderDataModel()
            {
                BoxId = model.BoxId,
                CropId = model.CropId,
                Day = model.Day,
                Id = model.Id,
                IsDeleted = model.IsDeleted,
                IsSynchronized = model.IsSynchronized,
                RegistrationType = model.RegistrationType,
                State = model.State,
                TargetAmount = model.TargetAmount,
                VarietyId = model.VarietyId
            };
        }
    }
}
