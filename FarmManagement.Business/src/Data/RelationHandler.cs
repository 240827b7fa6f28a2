/*
 * Relations need no extra behaviour: all work comes from BaseDataHandler, given the relation local
 * and online services, the authentication handler and the relations menu label.
 */
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class RelationHandler: BaseDataHandler<Relation>
{
    /// <summary>
    /// Only the base-class arguments matter here; the constructor body has nothing to set.
    /// </summary>
    public RelationHandler(ApplicationViewState applicationViewState, AccessControl accessControl, IRelationDataService relationDataService, IAuthenticationHandler authenticationHandler, IRelationOnlineService relationOnlineService)
        : base(applicationViewState, relationDataService, relationOnlineService, authenticationHandler, Strings.Menu_Relations)
    {
    }
}
