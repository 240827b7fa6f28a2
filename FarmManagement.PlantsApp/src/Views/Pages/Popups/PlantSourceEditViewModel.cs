/*
 * Backs a popup that edits one plant source. Initialize loads every plant source once into
 * allSources, then loads relations and crop types and fills the pick lists, each headed by a " - "
 * entry, preselecting whatever matches the edited item. Choosing a crop refills the variety list,
 * and choosing a variety refills the candidate parents. Save writes the text fields and selections
 * back onto the edited item and passes it to the plant source handler. Initialize must run before
 * any selection changes or Save, because the handlers and Save all read editItem.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Business.Model;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models;
using FarmManagement.Models.Plants;
using FarmManagement.PlantsApp.ViewModels;
using FarmManagement.PlantsApp.ViewModels.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FarmManagement.Plants.Views.Pages.Popups;

public class PlantSourceEditViewModel : BasicViewModel
{
    private readonly CropHandler cropHandler;
    private readonly RelationHandler relationHandler;
    private readonly PlantSourceHandler plantSourceHandler;
    private readonly ViewModelBuilder viewModelBuilder;

    public Observable<string> Name { get; set; } = new Observable<string>();
    public Observable<string> MBNumber { get; set; } = new Observable<string>();
    public Observable<string> OriginRelationId { get; set; } = new Observable<string>();
    public Observable<string> CropId { get; set; } = new Observable<string>();
    public Observable<string?> CropVarietyId { get; set; } = new Observable<string>();
    public Observable<string?> ParentId { get; set; } = new Observable<string>();

    public RangeObservableCollection<Relation?> Relations { get; set; } = new RangeObservableCollection<Relation>();
    public Observable<Relation?> SelectedRelation { get; set; } = new Observable<Relation>();

    public RangeObservableCollection<CropType> Crops { get; set; } = new RangeObservableCollection<CropType>();
    public Observable<CropType?> SelectedCrop { get; set; } = new Observable<CropType>();

    public RangeObservableCollection<CropVariety> CropVarietys { get; set; } = new RangeObservableCollection<CropVariety>();
    public Observable<CropVariety?> SelectedCropVariety { get; set; } = new Observable<CropVariety>();

    /// <summary>
    /// Cache of every plant source as a view model; the parent list is filtered from it instead of
    /// being reloaded.
    /// </summary>
    private List<PlantSourceViewModel> allSources = new List<PlantSourceViewModel>();

    public RangeObservableCollection<PlantSource?> PlantSources { get; set; } = new RangeObservableCollection<PlantSource>();
    public Observable<PlantSource?> SelectedParentPlant { get; set; } = new Observable<PlantSource>();

    public PlantSourceEditViewModel(
        CropHandler cropHandler,
        RelationHandler relationHandler,
        PlantSourceHandler plantSourceHandler,
        ViewModelBuilder viewModelBuilder)
    {
        IsLoaded = true;
        this.cropHandler = cropHandler;
        this.relationHandler = relationHandler;
        this.plantSourceHandler = plantSourceHandler;
        this.viewModelBuilder = viewModelBuilder;
        // These subscriptions chain the lists: a crop choice feeds the varieties, and a variety
        // choice feeds the parents.
        SelectedCrop.Changed += SelectedCrop_Changed;
        SelectedCropVariety.Changed += SelectedCropVariety_Changed;
    }

    private async void SelectedCropVariety_Changed(object? sender, EventArgs e)
    {
        PlantSources.Clear();
        PlantSources.Add(new PlantSourceViewModel { Name = " - " });
        // Keeps sources with the chosen variety, leaving out the edited item and its direct
        // children. Example: edited Id 5 with child 7, and sources 5, 6, 7 and 8 all of that
        // variety, leaves 6 and 8.
        IEnumerable<PlantSourceViewModel?> source = allSources.Where(s => editItem.Id != s?.Id && !editItem.Children.Any(c => c.Id == s?.Id) && s?.CropVarietyId == SelectedCropVariety.Value?.Id);
        PlantSources.AddRange(source);
        // Parsed as (more than the placeholder listed and nothing selected) or (the selection has
        // no Id); in either case the edited item's stored parent is preselected.
        if (PlantSources.Count() > 1 && SelectedParentPlant.Value == null || SelectedParentPlant.Value?.Id == null)
        {
            SelectedParentPlant.Value = PlantSources.FirstOrDefault(p => p?.Id == editItem.ParentId);
        }
    }

    private void SelectedCrop_Changed(object? sender, EventArgs e)
    {
        CropVarietys.Clear();
        // With no crop, the variety list stays empty, without even the placeholder.
        if (SelectedCrop.Value != null)
        {
            CropVarietys.Add(new CropVariety { Name = " - " });
            CropVarietys.AddRange(SelectedCrop.Value.CropVarieties);
        }

        // Restores the saved variety only if none is chosen yet, so a user's choice is not
        // overwritten.
        if (SelectedCropVariety.Value == null && editItem.CropVarietyId != null)
        {
            SelectedCropVariety.Value = CropVarietys.FirstOrDefault(v => v?.Id == editItem.CropVarietyId);
        }
    }

    #region editing
    /// <summary>
    /// Set in Initialize; the change handlers and Save all depend on it.
    /// </summary>
    private PlantSourceViewModel editItem;
    internal async Task Initialize(PlantSourceViewModel plantSource)
    {
        // Sources load only on the first call; later calls reuse the cached list.
        if (!allSources.Any())
        {
            BusinessLayerResponse<IEnumerable<PlantSource?>>? allSourcesResponse = await plantSourceHandler.Get();
            IEnumerable<PlantSource> allSourcesIt = allSourcesResponse.Response;

            if (allSourcesIt != null)
            {
                allSources.Clear();
                foreach (PlantSource source in allSourcesIt)
                {
                    PlantSourceViewModel svm = await viewModelBuilder.BuildViewModel<PlantSourceViewModel, PlantSource>(source);
                    allSources.Add(svm);
                }
            }
        }

        editItem = plantSource;
        BusinessLayerResponse<IEnumerable<Relation?>>? relations = await relationHandler.Get();
        IEnumerable<Relation> relationsIt = relations.Response;
        if (relationsIt != null)
        {
            Relations.Clear();
            Relations.Add(new Relation { Name = " - " });
            Relations.AddRange(relationsIt);
            // Searches the loaded relations, not the list, so the placeholder is never preselected
            // here.
            SelectedRelation.Value = relationsIt.FirstOrDefault(r => r.Id == plantSource.OriginRelationId);
        }

        BusinessLayerResponse<IEnumerable<CropType?>>? crops = await cropHandler.Get();
        IEnumerable<CropType> cropsIt = crops.Response;

        if (cropsIt != null)
        {
            Crops.Clear();
            Crops.Add(new CropType { Name = " - " });
            Crops.AddRange(cropsIt);
            // The search includes the placeholder. This assignment is what the SelectedCrop
            // handler subscribed in the constructor responds to, and that handler fills the
            // variety list.
            SelectedCrop.Value = Crops.FirstOrDefault(c => c?.Id == plantSource.CropId);
            if (SelectedCrop.Value != null)
            {
                // Picks from the crop's own varieties. If none matches, the value stays null.
                SelectedCropVariety.Value = SelectedCrop.Value.CropVarieties.FirstOrDefault(c => c.Id == plantSource.CropVarietyId);
            }
        }

        Name.Value = plantSource.Name;
        MBNumber.Value = plantSource.MBNumber.ToString();
    }

    internal async Task Save()
    {
        editItem.Name = Name.Value;
        // Text that does not parse, such as "abc", leaves mbValue at 0, so 0 is stored.
        int.TryParse(MBNumber, out int mbValue);
        editItem.MBNumber = mbValue;
        // A null selection stores null for that reference.
        editItem.OriginRelationId = SelectedRelation.Value?.Id;
        editItem.CropId = SelectedCrop.Value?.Id;
        editItem.CropVarietyId = SelectedCropVariety.Value?.Id;
        editItem.ParentId = SelectedParentPlant.Value?.Id;
        await plantSourceHandler.Save(editItem);
    }
    #endregion
}
