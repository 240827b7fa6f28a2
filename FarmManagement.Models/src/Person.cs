/*
 * An employee record with name parts, number, location, employer and inactive flag; Name and Email
 * are derived or normalized instead of stored as given.
 */
namespace FarmManagement.Models
{

    public class Person : CanBeSyncronized
    {
        private string email;
        public int EmployeeNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name
        {
            get
            {
                // Always joins the parts with a space, so a null last name leaves a trailing
                // space.
                return FirstName + " " + LastName;
            }
        }
        public string Email
        {
            get
            {
                // Lowercased on both set and get, so a value set in any case always reads back in
                // lowercase; null stays null.
                return email?.ToLower();
            }
            set
            {
                email = value?.ToLower();
            }
        }
        public string ProfilePicture { get; set; }
        public string LocationId { get; set; }
        public string UniqueId { get; set; }
        public bool IsInactive { get; set; }
        public string Employer { get; set; }
    }
}
