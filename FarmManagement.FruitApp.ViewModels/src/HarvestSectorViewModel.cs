/*
 * Binds a harvest sector for editing, with each property raising a change notification when set.
 * FromModel builds the view model from a HarvestSector and resolves its crop and variety ids into
 * objects from the supplied crop list. ToModel goes the other way and builds a new HarvestSector
 * from the bound fields. Sector keeps the model the view model was built from, but ToModel does
 * not read it.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using System.Collections.ObjectModel;
using System.Linq;

namespace FarmManagement.FruitApp.ViewModels
{
    public class HarvestSectorViewModel: PropertyChangedViewModel
    {
        string id;
        public string Id
        {
            get => id; set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        string locationId;
        public string LocationId
        {
            get => locationId;
            set
            {
                locationId = value;
                OnPropertyChanged(nameof(LocationId));
            }
        }
        CropType crop;
        public CropType Crop
        {
            get => crop;
            set
            {
                crop = value;
                OnPropertyChanged(nameof(Crop));
            }
        }
        CropVariety cropVariety;
        public CropVariety CropVariety
        {
            get => cropVariety; 
            set
            {
                cropVariety = value;
                OnPropertyChanged(nameof(CropVariety));
            }
        }
               

        /// <summary>
        /// Finds the crop in fruitTypes by CropId, then looks for the variety only among that
        /// crop's own varieties. If no crop matches, the variety stays null even when the variety
        /// id exists elsewhere. A null sector gives null ids, name, crop and variety, a SortOrder
        /// of 0 and a null Sector value, and fruitTypes is then never read. A non-null sector
        /// requires a non-null fruitTypes.
        /// </summary>
        public static HarvestSectorViewModel FromModel(HarvestSector sector, ObservableCollection<CropType> fruitTypes)
        {
            CropVariety sectorFruitVariety = null;
            CropType fruit = null;

            if (sector != null)
            {
                fruit = fruitTypes.FirstOrDefault(f => f.Id == sector.CropId);
                if (fruit != null)
                {
                    sectorFruitVariety = fruit.CropVarieties.FirstOrDefault(c => c.Id == sector.CropVarietyId);
                }
            }

            return new HarvestSectorViewModel()
            {
                Id= sector?.Id,
                Name= sector?.Name,
                LocationId = sector?.LocationId,
                Crop = fruit,
                CropVariety = sectorFruitVariety,
                SortOrder = { Value = (int)(sector?.SortOrder ?? 0) },
                Sector = {Value=sector }
            };
        }

        /// <summary>
        /// Copies only the listed fields into a new model, so any other data on the original
        /// HarvestSector is not carried over. A null Crop or CropVariety gives a null CropId or
        /// CropVarietyId. The sector argument must not be null.
        /// </summary>
        public static HarvestSector ToModel(HarvestSectorViewModel sector)
        {
            return new HarvestSector()
            {
                Id = sector.Id,
                Name = sector.Name,
                SortOrder = sector.SortOrder.Value,
                LocationId = sector.LocationId,
                CropId = sector.Crop?.Id,
                CropVarietyId = sector.CropVariety?.Id                
            };
        }

        public Observable<int> SortOrder { set; get; } = new Observable<int>();
        public Observable<HarvestSector> Sector { set; get; } = new Observable<HarvestSector>();
    }
}
