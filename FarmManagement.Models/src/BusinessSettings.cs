/*
 * Business-wide name and default registration type, stored as a synchronizable record.
 */
namespace FarmManagement.Models
{    public class BusinessSettings : CanBeSyncronized
    {
        public RegistrationType DefaultRegistrationType { get; set; }
        public string Name { get; set; }
    }
}
