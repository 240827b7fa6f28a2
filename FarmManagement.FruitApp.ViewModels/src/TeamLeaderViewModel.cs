/*
 * Plain data holder for a team leader's name, account id and person id.
 */
namespace FarmManagement.FruitApp.ViewModels
{
    public class TeamLeaderViewModel
    {
        public string Name { get; set; }
        public string AccountId { get; set; }

        public string PersonId { get; set; }
    }
}
