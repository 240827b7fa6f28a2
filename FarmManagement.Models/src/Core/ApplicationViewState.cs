/*
 * Holds the current user, session and profile, plus an active date trimmed to midnight. The role
 * and sync checks read CurrentUser and Session, so both must be set before those methods are
 * called or they throw.
 */
namespace FarmManagement.Models.Core
{
    public class ApplicationViewState
    {
        public ApplicationViewState()
        {
            SetActiveDate(DateTime.Now);
        }

        public DateTime ActiveDate { get; private set; }

        public Account CurrentUser { get; set; }

        public UserSession Session { get; set; }

        public Person CurrentUserProfile { get; set; }

        public bool IsAuthenticated()
        {
            return Session != null && Session.AuthToken != null && Session.AuthId != null;
        }

        public bool IsFieldTeamLeaderOnly()
        {
            return CurrentUser.IsFieldTeamLeader && !CurrentUser.IsWarehouseManager && !CurrentUser.IsFieldManager && !CurrentUser.IsAdmin && !CurrentUser.IsHr;
        }

        public void SetActiveDate(DateTime date)
        {
            ActiveDate = date.Date;
        }

        public bool ShouldDoFullDataSync()
        {
            // Users with only the team leader role never trigger a full sync; other users do once
            // DataSychronizedTime is more than a month old, for example 40 days ago.
            return IsFieldTeamLeaderOnly() == false && Session.DataSychronizedTime < DateTime.Now.AddMonths(-1);
        }
    }
}
