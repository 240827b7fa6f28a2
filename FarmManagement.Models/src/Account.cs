/*
 * Holds one user's role flags, the linked person, auth identifiers and favourites, plus the sync
 * fields inherited from CanBeSyncronized.
 */
namespace FarmManagement.Models
{
    public class Account : CanBeSyncronized
    {
        public bool IsAdmin { get; set; }
        public bool IsFieldTeamLeader { get; set; }
        public bool IsWarehouseManager { get; set; }
        public bool IsFieldManager { get; set; }
        public bool IsHr { get; set; }
        public string PersonId { get; set; }
        public string Email { get; set; }
        public string AuthId { get; set; }
        public bool HandlesPlants { get; set; }
        public bool HandlesFruit { get; set; }
        /// <summary>
        /// Starts as an empty array, so a new account never has null favourites.
        /// </summary>
        public string[] Favourites { get; set; } = [];
    }
}
