/*
 * Plant source node holding child nodes, an observable stock count and a HasChildren flag.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels;

public class PlantSourceViewModel : PlantSource
{
    public RangeObservableCollection<PlantSourceViewModel> Children { get; set; } = new();
    public Observable<bool> HasChildren { get; set; } = new();
    public Observable<int> Stock { get; set; } = new();

    public PlantSourceViewModel()
    {
        // Recomputed on every collection change, so additions, removals and clears all update it.
        Children.CollectionChanged += (s, e) => HasChildren.Value = Children.Any();
    }
}
