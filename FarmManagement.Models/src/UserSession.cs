/*
 * Stores the signed-in session: tokens, tenant connection, sync times for each kind of data and
 * version markers. The constructor gives every instance the same fixed Id, so any storage keyed by
 * Id holds only one session.
 */
namespace FarmManagement.Models
{
    public class UserSession : CanBeSyncronized
    {
        private DateTime dataSychronizedTime;

        public UserSession()
        {
            Id = SessionFixedId;
        }

        /// <summary>
        /// Constant Id that the constructor assigns to every new session.
        /// </summary>
        public const string SessionFixedId = "-N0000000000000G";
        public DateTime SychronizedTime { get; set; }
        /// <summary>
        /// Read by ApplicationViewState.ShouldDoFullDataSync, which compares it with the time one
        /// month ago.
        /// </summary>
        public DateTime DataSychronizedTime
        {
            get
            {
                return dataSychronizedTime;
            }
            set
            {
                dataSychronizedTime = value;
            }
        }
        public DateTime RawWorkOrderSyncTime { get; set; }
        public DateTime RawPersonWorkSyncTime { get; set; }
        public DateTime RawRegistrationSyncTime { get; set; }
        public string AuthToken { get; set; }
        public string RefreshToken { get; set; }
        public string AuthId { get; set; }
        public string TenantApiKey { get; set; }
        public string TenantApiUrl { get; set; }
        public string TenantName { get; set; }
        public string AuthData { get; set; }
        public string LastSyncVersion { get; set; }
        public string OnlineRequiredVersion { get; set; }
        public long ExpireTicks { get; set; }
    }
}
