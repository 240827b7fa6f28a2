/*
 * Plant source handler built on the shared base data handler, adding a lookup of the plant sources
 * whose parent is a given id. The lookup goes straight to the local data service and wraps either
 * the children or the exception in a BusinessLayerResponse.
 */
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using FarmManagement.Service.Interfaces.LocalDb;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Models.Core;
using FarmManagement.Core.Language;


namespace FarmManagement.Business.Data.Plants
{
    public class PlantSourceHandler : BaseDataHandler<PlantSource>
    {
        private readonly IPlantSourceDataService plantSourceDataService;

        public PlantSourceHandler(ApplicationViewState applicationViewState, AccessControl accessControl, IPlantSourceDataService plantSourceDataService, IAuthenticationHandler authenticationHandler, IPlantSourceOnlineService plantSourceOnlineService) : 
            base(applicationViewState, plantSourceDataService, plantSourceOnlineService, authenticationHandler, Strings.Menu_PlantSource)
        {
            this.plantSourceDataService = plantSourceDataService;
        }

        public async Task<BusinessLayerResponse<IEnumerable<PlantSource>>> GetByParent(string parentId)
        {
            try
            {
                // The parent id is passed through unchecked, so what a null or unknown id yields
                // is up to the data service.
                var children = await plantSourceDataService.GetByParent(parentId);

                return new BusinessLayerResponse<IEnumerable<PlantSource>> {  Response = children };
            }
            catch (Exception ex)
            {
                // Failures come back as Error with no Response, so the method itself does not
                // throw.
                return new BusinessLayerResponse<IEnumerable<PlantSource>> { Error = ex };
            }
        }
    }
}
