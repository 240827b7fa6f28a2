/*
 * Looks up accounts for the business layer through IAccountDataService and wraps each result in a
 * BusinessLayerResponse, so exceptions come back as Error instead of being thrown. GetCurrent
 * finds the signed-in user by the view state's CurrentUser.AuthId. SetMyFavourite builds on
 * GetCurrent: it adds or removes a person id in the account's Favourites, copies the array onto
 * the view state's current user, and saves through the base class. GetByPersonId returns the
 * service result directly, so its failures reach the caller.
 */
using FarmManagement.Business.Data;
using FarmManagement.Business.Helpers;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FarmManagement.Business.Data;

public class AccountDataHandler : BaseDataHandler<Account>
{
	private readonly IAccountDataService accountDataService;
	private readonly ApplicationViewState applicationViewState;

	public AccountDataHandler(IAccountOnlineService service, IAccountDataService accountDataService, INotificationCenter notificationCenter, IAuthenticationHandler authenticationHandler, ApplicationViewState viewState, AccessControl accessControl, INetworkState networkState) : base(viewState, accountDataService, service, authenticationHandler, Strings.Word_Accounts)
	{
		this.accountDataService = accountDataService;
		this.applicationViewState = viewState;
	}

	public async Task<BusinessLayerResponse<Account>> GetCurrent()
	{
		var result = new BusinessLayerResponse<Account>();
		try
		{
			// A null CurrentUser throws here inside the try, so it ends up in Error rather than
			// escaping.
			var account = await accountDataService.GetByAuthIdAsync(applicationViewState.CurrentUser.AuthId);
			result.Response = account;
		}
		catch (Exception e)
		{
			result.Error = e;
		}

		return result;
	}

	public async Task<BusinessLayerResponse<Account>> GetByAuthId(string authId)
	{
		var result = new BusinessLayerResponse<Account>();
		try
		{
			var account = await accountDataService.GetByAuthIdAsync(authId);
			result.Response = account;
		}
		catch (Exception e)
		{
			result.Error = e;
		}

		return result;
	}
	
	public async Task<BusinessLayerResponse<IEnumerable<Account>>> GetPickerTeamLeaders()
	{
		var result = new BusinessLayerResponse<IEnumerable<Account>>();
		try
		{
			var accounts = await accountDataService.GetPickerTeamLeaders();
			result.Response = accounts;
		}
		catch (Exception e)
		{
			result.Error = e;
		}

		return result;
	}

	public async Task SetMyFavourite(string personId, bool favourite)
	{
		var accountResponse = await GetCurrent();
		// If the current account cannot be loaded, the method returns without changing or saving
		// anything.
		if (accountResponse.Success)
		{
			var account = accountResponse.Response!;
			var isFavourite = account.Favourites.Contains(personId);
			// When the stored state already matches the request, neither branch runs, but the view
			// state update and Save below still happen.
			if (!favourite && isFavourite) // now NotFavourite and stored Favourite ==> delete it
			{
				var favouriteList = account.Favourites.ToList();
				favouriteList.Remove(personId);
				account.Favourites = favouriteList.ToArray();
			}
			else if (favourite && !isFavourite) // now Favourite and not stored Favourite ==> store it
			{
				var favouriteList = account.Favourites.ToList();
				favouriteList.Add(personId);
				account.Favourites = favouriteList.ToArray();
			}

			// Enumerable.ToArray creates a new array, so the view state does not share the
			// account's array.
			applicationViewState.CurrentUser.Favourites = account.Favourites.ToArray();
			await Save(account);
		}
	}

	public async Task<Account?> GetByPersonId(string personId)
	{
		return await accountDataService.GetByPersonId(personId);
	}
}
