/*
 * Backs a popup that edits one crop line of a plant order. Initialize stores that line, loads crop
 * types behind a " - " entry, selects the line's crop and copies its amount and price. Each
 * EditCrop change rebuilds the variety list and reselects a variety by Id. Save writes the edits
 * back, so Initialize must run first.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using FarmManagement.PlantsApp.ViewModels;

namespace FarmManagement.Plants.Views.Pages.Popups
{
	public class OrderEditCropPopupViewModel : BasicViewModel
	{
		private readonly CropHandler cropHandler;
		/// <summary>
		/// Read by EditCrop_Changed and Save, so Initialize must set it before a crop is selected
		/// or saved.
		/// </summary>
		internal PlantOrderCropViewModel editItem;

		public Observable<int> Amount { get; set; } = new Observable<int>();
		public Observable<double> Price { get; set; } = new Observable<double>();

		public RangeObservableCollection<Models.CropType> Crops { get; set; } = new RangeObservableCollection<Models.CropType>();
		public Observable<Models.CropType> EditCrop { get; set; } = new Observable<Models.CropType>();

		public RangeObservableCollection<Models.CropVariety> CropVarietys { get; set; } = new RangeObservableCollection<Models.CropVariety>();
		public Observable<Models.CropVariety> EditCropVariety { get; set; } = new Observable<Models.CropVariety>();

		public OrderEditCropPopupViewModel(CropHandler cropHandler)
		{
			IsLoaded = true;
			this.cropHandler = cropHandler;

			EditCrop.Changed += EditCrop_Changed;
		}

		private void EditCrop_Changed(object? sender, EventArgs e)
		{
			if (EditCrop.Value != null)
			{
				CropVarietys.Clear();
				CropVarietys.Add(new Models.CropVariety { Name = " - " });
				CropVarietys.AddRange(EditCrop.Value.CropVarieties);
				if (EditCropVariety.Value != null)
				{
					// The rebuilt list holds other instances, so the variety is matched by Id; one
					// absent from the new crop becomes null.
					EditCropVariety.Value = CropVarietys.FirstOrDefault(c => c.Id == EditCropVariety.Value.Id);
				}
				else if (editItem.CropVariety.Value != null)
				{
					// With no variety chosen yet, this falls back to the order line's saved
					// variety.
					EditCropVariety.Value = CropVarietys.FirstOrDefault(c => c.Id == editItem.CropVariety.Value.Id);
				}
			}
		}

		internal async Task Initialize(PlantOrderCropViewModel editOrderCrop)
		{
			editItem = editOrderCrop;
			// If Response is null, Crops keeps its previous entries.
			IEnumerable<Models.CropType>? crops = (await cropHandler.Get(false)).Response;

			if (crops != null)
			{
				Crops.Clear();
				Crops.Add(new Models.CropType { Name = " - " });
				Crops.AddRange(crops);
			}

			Models.CropType? cropType = Crops.FirstOrDefault(c => c.Id == editItem.Crop.Value?.Id);
			if (cropType != null)
			{
				EditCrop.Value = cropType;
			}

			Amount.Value = editItem.Amount;
			Price.Value = editItem.Price;
		}

		internal async Task Save()
		{
			editItem.Crop.Value = EditCrop.Value;
			editItem.CropVariety.Value = EditCropVariety.Value;
			editItem.Amount.Value = Amount.Value;
			editItem.Price.Value = Price.Value;
		}
	}
}
