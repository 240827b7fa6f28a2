/*
 * Plain data holder for one picker's employee number, person id, amount picked and name.
 */
namespace FarmManagement.FruitApp.ViewModels
{
    public class PickerStatusViewModel
    {
        public int EmployeeNumber { set; get; }
        public string PersonId { set; get; }
        public int AmountPicked { set; get; }
        public string Name { set; get; }
    }
}
