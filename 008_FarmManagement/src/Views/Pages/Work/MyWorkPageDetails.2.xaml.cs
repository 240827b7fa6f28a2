using CommunityToolkit.Maui.Extensions;
using FarmManagement.AppViewModels.Work;
using FarmManagement.AppViewModels.Work.WorkItemControls;
using FarmManagement.Business;
using FarmManagement.Business.Interfaces;
using FarmManagement.Extensions;
using FarmManagement.FruitApp.Views.Pages.Work;
using FarmManagement.FruitApp.Views.Pages.Work.Models;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Service.Interfaces;
using FarmManagement.Views.Pages.Orders;
using FarmManagement.Views.Pages.WorkDetail;
using Mopups.Services;
using static FarmManagement.MauiShared.Interfaces.AwaitableContentPageService;

namespace FarmManagement.Views.Pages.Work;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyWorkPageDetails : AwaitablePopupPage
{
}
