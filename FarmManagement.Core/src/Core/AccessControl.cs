/*
 * Turns the current user's role flags into yes/no answers about which pages and features the user
 * may open. Every answer reads the user from the shared view state at the moment it is asked, so a
 * login or logout shows up without rebuilding this object. Several properties combine roles, and
 * some pages also require handling fruit.
 */
using FarmManagement.Models;
using FarmManagement.Models.Core;

namespace FarmManagement.Core;

public class AccessControl(ApplicationViewState applicationViewState)
{
	private Account CurrentUser => applicationViewState.CurrentUser;
	/// <summary>
	/// Every permission starts with this check, and &amp;&amp; stops at it, so with no view state
	/// or no signed-in user each property returns false instead of touching a null user.
	/// </summary>
	private bool IsLoggedIn => applicationViewState is not null && CurrentUser is not null;
	// page access control
	public bool CanAccessTeamsPage => 
		IsLoggedIn && 
		(CurrentUser.IsAdmin || 
		CurrentUser.HandlesFruit && (CurrentUser.IsFieldManager || CurrentUser.IsHr));
    /// <summary>
    /// As in CanAccessTeamsPage, &amp;&amp; binds tighter than ||, so an admin passes outright
    /// while anyone else needs both fruit handling and the field manager role.
    /// </summary>
    public bool CanAccessHarvestOrder => 
	    IsLoggedIn &&
	    (CurrentUser.IsAdmin || 
	     CurrentUser.HandlesFruit && CurrentUser.IsFieldManager);
    /// <summary>
    /// Only the field team leader flag decides this.
    /// </summary>
    public bool IsFieldWorker => 
	    IsLoggedIn &&
	    CurrentUser.IsFieldTeamLeader;
    public bool IsFieldManager =>
	    IsLoggedIn &&
		CurrentUser.IsFieldManager;
    public bool IsWarehouseManager =>
	    IsLoggedIn &&
	    CurrentUser.IsWarehouseManager;
    public bool CanAccessDataPage =>
	    IsLoggedIn &&
	    (
		    CurrentUser.IsAdmin || 
		    CurrentUser.IsFieldManager || 
		    CurrentUser.IsHr
	    );
    public bool IsAdmin => 
	    IsLoggedIn &&
	    CurrentUser.IsAdmin;
    public bool CanAccessCropSettings =>
	    IsLoggedIn &&
	    CurrentUser.IsAdmin;
    public bool CanAccessPersons => 
	    IsLoggedIn &&
	    (
		    CurrentUser.IsAdmin || 
		    CurrentUser.IsHr
	    );
    /// <summary>
    /// Same rule as CanAccessPersons: admins and HR only.
    /// </summary>
    public bool CanAccessProfilePage => 
	    IsLoggedIn &&
	    (
		    CurrentUser.IsAdmin || 
		    CurrentUser.IsHr
	    );
    public bool HandlesPlants =>
	    IsLoggedIn &&
	    CurrentUser.HandlesPlants;
    public bool HandlesFruit =>
	    IsLoggedIn &&
	    CurrentUser.HandlesFruit;
    /// <summary>
    /// Warehouse managers reach settings even though the data page excludes them.
    /// </summary>
    public bool CanAccessSettingsPage =>
	    IsLoggedIn &&
	    (CurrentUser.IsAdmin || 
	     CurrentUser.IsHr || 
	     CurrentUser.IsWarehouseManager);
    public bool IsHr => 
	    IsLoggedIn &&
	    CurrentUser.IsHr;
}
