/*
 * Relation whose name is exposed as an observable string for binding.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Plants;

namespace FarmManagement.AppViewModels.UI;

public class RelationViewModel : Relation
{
    public Observable<string> Name { get; set; } = new();
}
