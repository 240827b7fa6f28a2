/*
 * Carries two string values, U and P, with no logic.
 */
namespace FarmManagement.Models.Core
{
    public class UserSessionAuthData
    {
        public string U { get; set; }
        public string P { get; set; }
    }
}
