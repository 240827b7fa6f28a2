/*
 * Names one tenant with its API address and key, keyed by Id.
 */
namespace FarmManagement.Models.Core
{
    public class TenantInformation
    {
        public string Id { get; set; }
        public string TenantName { get; set; }
        public string TenantApiUrl { get; set; }
        public string TenantApiKey { get; set; }
    }
}
