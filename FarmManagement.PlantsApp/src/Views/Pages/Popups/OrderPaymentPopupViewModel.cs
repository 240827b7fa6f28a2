/*
 * Backs a popup for viewing and editing the payments of one plant order. Initialize must run
 * first: it stores the order and copies its OrderPayments into Payments, which the other methods
 * read and change. Save and Delete write the list back to order.Payments, persist the whole order
 * through PlantOrderHandler, then recompute Total and Remaining.
 */
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using FarmManagement.Models.Plants;
using FarmManagement.Models.Core;
using FarmManagement.AppViewModels;
using FarmManagement.PlantsApp.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using FarmManagement.Business.Data;
using FarmManagement.Core;

namespace FarmManagement.Plants.Views.Pages.Popups;

public class OrderPaymentPopupViewModel : BasicViewModel
{
    public Observable<double> Remaining { get; set; } = new Observable<double>();
    public Observable<double> Total { get; set; } = new Observable<double>();

    public RangeObservableCollection<PaymentViewModel> Payments { get; set; } = new RangeObservableCollection<PaymentViewModel>();

    private readonly ApplicationViewState applicationViewState;
    private readonly PlantOrderHandler plantOrderHandler;

    private PlantOrderViewModel order;

    public OrderPaymentPopupViewModel(
        ApplicationViewState applicationViewState,
        PlantOrderHandler plantOrderHandler
    )
    {
        this.IsLoaded = true;
        this.applicationViewState = applicationViewState;
        this.plantOrderHandler = plantOrderHandler;
    }

    internal async void Initialize(PlantOrderViewModel order)
    {
        this.order = order;
        this.Payments.Clear();
        this.Payments.AddRange(order.OrderPayments);
        this.CalculateAmount();
    }
    /// <summary>
    /// Remaining is the order's TotalPrice minus each payment amount parsed from text. An amount
    /// that fails to parse counts as zero, so a total of 100 with amounts "30" and "x" leaves 70.
    /// </summary>
    private void CalculateAmount()
    {
        this.Total.Value = this.order.TotalPrice;
        this.Remaining.Value = this.order.TotalPrice;
        foreach (var payment in this.Payments)
        {
            double.TryParse((string)payment.Amount, out double amount);
            this.Remaining.Value -= amount;
        }
    }
    internal void New()
    {
        // A new payment starts in edit mode and is stored on the order only when Save runs.
        var payment = new PaymentViewModel();
        payment.EnsureId();
        payment.Date.Value = DateTime.Now;
        payment.Editing.Value = true;
        this.Payments.Add(payment);
    }
    internal async void Save(PaymentViewModel ctx)
    {
        // Saving ends edit mode on every row, not just the one passed in.
        foreach (var payment in this.Payments)
        {
            payment.Editing.Value = false;
        }
        this.order.Payments = this.Payments.ToArray();
        await this.plantOrderHandler.Save(this.order);
        this.CalculateAmount();
    }

    internal async void Delete(PaymentViewModel ctx)
    {
        this.order.OrderPayments.Remove(ctx);
        this.Payments.Remove(ctx);
        // The same entry is dropped from order.Payments, looked up by Id, before the order is
        // saved.
        Payment toDelete = this.order.Payments.FirstOrDefault(p => p.Id == ctx.Id);
        var newPayments = this.order.Payments.ToList();
        newPayments.Remove(toDelete);
        this.order.Payments = newPayments.ToArray();
        await this.plantOrderHandler.Save(this.order);
        this.CalculateAmount();
    }

    internal void Edit(PaymentViewModel ctx)
    {

        // This leaves only one row in edit mode at a time.
        foreach(var payment in this.Payments) { 
            payment.Editing.Value = false;
        }
        ctx.Editing.Value = true;
    }
}
