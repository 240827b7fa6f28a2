/*
 * Stores registrations as a two-level tree under "workorderregistrations": one child per work
 * order id, with one record per registration under it. OpenDb picks the work order child from the
 * item for saves, GetDbPath builds the same child for reads, and change queries run through the
 * base DoGetChanges. GetRaw reads the whole tree as JSON text, and ParseJson walks it token by
 * token, building each Registration by hand instead of through the base conversion.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.CloudDb;
using Firebase.Database;
using Firebase.Database.Query;
using System.Text.Json;
using Firebase.Auth;

namespace FarmManagement.Firebase.Services
{
    public class WorkOrderRegistrationDataService : BasicDataservice<RegistrationDbModel, Registration>, IWorkOrderRegistrationOnlineService
    {
        /// <summary>
        /// Holds the same connection that is passed to the base; this class reads its own copy.
        /// </summary>
        private readonly FirebaseDatabaseConnection firebaseDatabaseClient;
      
        public WorkOrderRegistrationDataService(FirebaseDatabaseConnection firebaseDatabaseClient, FirebaseViewModelBuilder firebaseViewModelBuilder)
           : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        {
            this.firebaseDatabaseClient = firebaseDatabaseClient;
        }

        /// <summary>
        /// Without an item the root is returned; with one, the child named by its WorkOrderId, so a
        /// save lands under its work order.
        /// </summary>
        protected async override Task<ChildQuery> OpenDb(Registration item = null)
        {
            var path = await this.GetRootPath();
            if (item != null)
            {
                path = path.Child(item.WorkOrderId);
            }
            return path;
        }

        private async Task<ChildQuery> GetDbPath(string workOrderId)
        {
            var path = await this.GetRootPath();
            return path.Child(workOrderId);
        }
        private async Task<ChildQuery> GetRootPath()
        {
            return await this.firebaseDatabaseClient.OpenDb("workorderregistrations");

        }
        /// <summary>
        /// Passes no start and no end, so the query has no Timestamp bounds and returns the whole
        /// work order child, after the base has repaired records that lack a timestamp.
        /// </summary>
        public async Task<IEnumerable<Registration>> GetChanged(string workOrderId)
        {
            var path = await this.GetDbPath(workOrderId);
            return await this.DoGetChanges(path, null);
        }

        public async Task<IEnumerable<Registration>> GetRaw() 
        { 
            var db = await this.GetRootPath();
            // The whole tree comes back as raw JSON text; an absent node gives a Null token, which
            // ParseJson passes over, so the result is an empty list.
            var data = await db.OnceAsJsonAsync();

            return this.ParseJson(data);
        }

        /// <summary>
        /// Expects a root object holding work order objects keyed by id, each holding registration
        /// objects keyed by id; every registration is collected in document order, soft-deleted
        /// ones included.
        /// </summary>
        private IEnumerable<Registration> ParseJson(string json)
        {
            var result = new List<Registration>();
            var bytes = System.Text.Encoding.UTF8.GetBytes(json);
            var reader = new Utf8JsonReader(bytes);

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.StartObject)
                {
                    // Skip workOrderId key
                    reader.Read();

                    // Read items
                    while (reader.Read())
                    {
                        // At depth 1 this is a work order object, and two reads move past the
                        // first registration key onto that registration's object; at depth 2 it is
                        // a later registration, already reached. Keys and closing braces between
                        // them are passed over.
                        if (reader.TokenType == JsonTokenType.StartObject)
                        {
                            // On a work order's object, step over the first registration's key onto
                            // its object; a later registration's object is already reached
                            bool onWorkOrder = reader.CurrentDepth == 1;
                            if (onWorkOrder) reader.Read();
                            Registration item = new Registration();
                            string propertyName = string.Empty;
                            if (onWorkOrder) reader.Read();
                            // Read item properties
                            while (reader.Read())
                            {
                                // The first EndObject ends the record, so every registration value
                                // must be a scalar; a nested object would end the record early.
                                if (reader.TokenType == JsonTokenType.EndObject)
                                {
                                    result.Add(item);
                                    item = new Registration();
                                    break;
                                }

                                if (reader.TokenType == JsonTokenType.PropertyName)
                                {
                                    // The last key seen decides which field the next value fills;
                                    // a value with the wrong token type, or one under an unknown
                                    // key, is skipped.
                                    propertyName = reader.GetString();
                                }
                                else if (reader.TokenType == JsonTokenType.Number && propertyName == "Amount")
                                {
                                    // TryGetDouble also accepts integer numbers, e.g. 12 gives
                                    // 12.0.
                                    if(reader.TryGetDouble(out double dResult))
                                    {
                                        item.Amount = dResult;
                                    }
                                    else if(reader.TryGetInt32(out int idResult))
                                    {
                                        item.Amount = idResult;
                                    }
                                    else
                                    {
                                        int.TryParse(reader.GetString(), out idResult);
                                        item.Amount = idResult;
                                    }
                                }
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "BoxId")
                                    item.BoxId = reader.GetString();
                                else if (reader.TokenType == JsonTokenType.Number && propertyName == "Timestamp")
                                {
                                    // A number that does not fit a long leaves 0.
                                    reader.TryGetInt64(out long timestampResult);
                                    item.Timestamp = timestampResult;
                                }
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "Date")
                                {
                                    // A string that is not an ISO 8601 date leaves
                                    // default(DateTime).
                                    reader.TryGetDateTime(out DateTime dateResult);
                                    item.Date = dateResult;
                                }
                                else if (reader.TokenType == JsonTokenType.Number && propertyName == "EstimatedKg")
                                {
                                    reader.TryGetDouble(out double estimatedResult);
                                    item.EstimatedKg = estimatedResult;
                                }
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "HarvestOrderId")
                                    item.HarvestOrderId = reader.GetString();
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "Id")
                                    item.Id = reader.GetString();
                                else if ((reader.TokenType == JsonTokenType.True || 
                                    reader.TokenType == JsonTokenType.False) && propertyName == "IsDeleted")
                                    item.IsDeleted = reader.GetBoolean();
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "PersonId")
                                    item.PersonId = reader.GetString();
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "PersonWorkOrderId")
                                    item.PersonWorkOrderId = reader.GetString();
                                else if (reader.TokenType == JsonTokenType.Number && propertyName == "RegistrationType")
                                {
                                    // Stored as the enum's number; any int is cast, even one with
                                    // no named member.
                                    reader.TryGetInt32(out int regType);
                                    item.RegistrationType = (RegistrationType)regType;
                                }
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "SectorId")
                                    item.SectorId = reader.GetString();
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "Time")
                                {
                                    // A string that TimeSpan.TryParse rejects gives TimeSpan.Zero;
                                    // "07:30:00" gives 7.5 hours.
                                    TimeSpan.TryParse(reader.GetString(), out TimeSpan ts);
                                    item.Time = ts;
                                }
                                else if (reader.TokenType == JsonTokenType.String && propertyName == "WorkOrderId")
                                    item.WorkOrderId = reader.GetString();
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Like GetChanged, but passes a start, an optional end and force on to DoGetChanges.
        /// </summary>
        public async Task<IEnumerable<Registration>> GetChangesForWorkOrder(string workOrderId, DateTime start, DateTime? end = null, bool force = false)
        {
            var db = await this.GetDbPath(workOrderId);
            return await this.DoGetChanges(db, start, end, force);
        }
    }
}
