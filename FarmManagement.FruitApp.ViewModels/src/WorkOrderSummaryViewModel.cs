/*
 * Row data for one work order in a grouped summary list. Its Index setter keeps the IsEvenIndex
 * observable in step, so rows can alternate styling.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using FarmManagement.MauiExtensions;
using System;

namespace FarmManagement.FruitApp.ViewModels
{
    public class WorkOrderSummaryViewModel: IIndexable
    {
        public WorkOrder WorkOrder { set; get; }
        public string WorkOrderId { set; get; }
        public double Kg { set; get; }
        public string Leader { set; get; }
        public string Sector { set; get; }
        public string KgPerHourPerPerson { set; get; }
        public bool Active { set; get; }
        public bool Finished { set; get; }
        public bool Break { set; get; }
        public bool HasStatistics { set; get; }
        

        private int index = 0;
        public Observable<bool> IsEvenIndex { set; get; } = new Observable<bool>();
        /// <summary>
        /// IsEvenIndex is written only in this setter, so it does not reflect the starting index of
        /// 0 until Index is assigned. Index 3 gives false, and index 4 or -2 gives true. Index -3
        /// gives false because its remainder is -1.
        /// </summary>
        public int Index { 
            get => index; 
            set
            {
                index = value;
                IsEvenIndex.Value = (value % 2 == 0);
            } 
        }
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string CropId { set; get; }
        public string CropVarietyId { set; get; }
        public string CropCycleId { set; get; }
        public RegistrationType RegistrationType { set; get; }
    }
}
