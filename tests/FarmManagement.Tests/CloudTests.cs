/*
 * Each test makes a fresh copy of the seeded cloud, signs one or two Device objects in through
 * tenant setup and login, and then drives the business handlers or the online services. A test
 * that uses two devices on one cloud folder checks that data written by one comes back to the
 * other, so it can only have come through the cloud and not from local storage. Several tests
 * overwrite the session's token and expiry to force the handlers into their refresh path or into a
 * refused call. The "Cloud" collection keeps these tests from running alongside others that change
 * process-wide settings.
 */
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Models;
using FarmManagement.Models.Authentication;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Tests;

/// <summary>The business handlers on the Firebase services against the Firebase stand-ins, on a temporary cloud folder holding the seed.</summary>
[Collection("Cloud")]
public class CloudTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own cloud folder with an
    /// untouched seed, and Dispose deletes that folder afterwards.
    /// </summary>
    private readonly Cloud cloud = new();
    public void Dispose() => cloud.Dispose();

    [Fact]
    public async Task SetupStoresSeededTenantInSessionAndRefusesWrongToken()
    {
        var device = new Device(cloud);
        // The refused setup runs first, so the null tenant key shows that a failed setup leaves
        // the in-memory session as it was.
        Assert.False(await device.Get<SetupHandler>().Setup("demofarm", "wrong-token"));
        Assert.Null(device.Get<ApplicationViewState>().Session.TenantApiKey);

        Assert.True(await device.Get<SetupHandler>().Setup("demofarm", "demofarm-token"));
        // Reading through ISessionDataService checks that the tenant was also written to storage,
        // not only held in ApplicationViewState.
        var stored = await device.Get<ISessionDataService>().GetFirstOrDefault();
        Assert.Equal(("Demo Farm", "https://demofarm.example/", "demofarm-api-key"), (stored.TenantName, stored.TenantApiUrl, stored.TenantApiKey));
    }

    [Fact]
    public async Task LoginWithSeededAdminSetsSessionTokensAndWrongPasswordLeavesThemUnset()
    {
        var device = new Device(cloud);
        await device.Get<SetupHandler>().Setup("demofarm", "demofarm-token");
        var state = device.Get<ApplicationViewState>();

        // The wrong password is tried before the right one, so the null token shows that a failed
        // login sets nothing.
        Assert.False((await device.Get<AuthenticationEngine>().Login("admin@demofarm.example", "wrong")).Response.Ok);
        Assert.Null(state.Session.AuthToken);

        Assert.True((await device.Get<AuthenticationEngine>().Login("admin@demofarm.example", "admin1234")).Response.Ok);
        Assert.True(state.IsAuthenticated() && state.Session.RefreshToken != null);
        // The stored authentication data must not hold the plain password that was typed.
        Assert.DoesNotContain("admin1234", (await device.Get<ISessionDataService>().GetFirstOrDefault()).AuthData);
        Assert.Equal("-AdminAccount0000001", state.CurrentUser?.Id);
        Assert.Equal("Ada", state.CurrentUserProfile?.FirstName);
    }

    [Fact]
    public async Task UploadedWorkOrderIsDownloadedForItsTimeWindowOnly()
    {
        // Device a uploads and device b downloads, so the order can reach b only through the cloud
        // folder.
        Device a = await new Device(cloud).SignIn(), b = await new Device(cloud).SignIn();
        // The time is taken before the upload, so the order's change time falls after it.
        var before = DateTime.Now;
        var order = new WorkOrder { Date = DateTime.Today, SectorId = "sector-1" };
        Assert.True((await a.Get<WorkOrderHandler>().Upload(order)).Success);

        var handler = b.Get<WorkOrderHandler>();
        // This window ends a day before the upload and must return nothing. The next one runs from
        // a minute before the upload to a minute after now and must hold exactly this order.
        Assert.Empty((await handler.GetChangesFromCloud(default, before.AddDays(-2), before.AddDays(-1))).Items);
        var (_, items) = await handler.GetChangesFromCloud(default, before.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        // Fetching the full order by its id checks that the sector survives the round trip, not
        // only the change entry.
        Assert.Equal("sector-1", (await handler.Get(Assert.Single(items).Id)).Response.SectorId);
    }

    [Fact]
    public async Task PlantOrderWithCropLinesRoundTrips()
    {
        Device a = await new Device(cloud).SignIn(), b = await new Device(cloud).SignIn();
        // The crop is nested inside the order, so this checks that nested lists and their values
        // survive both the upload and the download.
        var crop = new PlantOrderCrop { Crop = new() { CropId = "crop-1", CropVarietyId = "v-2" }, Amount = 40, Price = 1.5 };
        await a.Get<PlantOrderHandler>().Upload(new PlantOrder { RelationId = "relation-1", Crops = [crop] });

        // The window from yesterday to a minute ahead takes in the upload that was just made.
        var order = Assert.Single((await b.Get<PlantOrderHandler>().GetNew(DateTime.Today.AddDays(-1), DateTime.Now.AddMinutes(1))).Response);
        Assert.Equal(("crop-1", "v-2", 40), (order.Crops[0].Crop.CropId, order.Crops[0].Crop.CropVarietyId, order.Crops[0].Amount));
    }

    [Fact]
    public async Task ExpiredTokenIsRefreshedAndTheCallGoesOn()
    {
        var device = await new Device(cloud).SignIn();
        // This is the same session object that ApplicationViewState holds. Setting its expiry 30
        // seconds in the past makes the next authorised call refresh the token first.
        var session = device.Get<ApplicationViewState>().Session;
        (session.AuthToken, session.ExpireTicks) = ("expired.token", DateTime.UtcNow.AddSeconds(-30).Ticks);

        // The upload has to succeed after the refresh, and the token must have been replaced.
        Assert.True((await device.Get<WorkOrderHandler>().Upload(new WorkOrder { Date = DateTime.Today, SectorId = "late" })).Success);
        Assert.NotEqual("expired.token", device.Get<ApplicationViewState>().Session.AuthToken);
        // GetChanges reads the cloud directly, so it proves the upload landed there.
        Assert.Contains(await device.Get<IWorkOrderOnlineService>().GetChanges(DateTime.Today.AddDays(-1)), o => o.SectorId == "late");
    }

    [Fact]
    public async Task RawRegistrationsKeepEveryFieldAndAFailedDeletionThrows()
    {
        var device = await new Device(cloud).SignIn();
        var registrations = device.Get<IWorkOrderRegistrationOnlineService>();
        // The two registrations differ only in person and amount, so any field that is dropped or
        // mixed up shows in the comparison.
        foreach (var (person, amount) in new[] { ("p1", 4.0), ("p2", 6.0) })
            await registrations.Save(new Registration { Date = new DateTime(2025, 6, 3), WorkOrderId = "wo-1", PersonWorkOrderId = "pw-" + person, PersonId = person, Amount = amount, BoxId = "box-1", SectorId = "s-1" });
        // Sorting by PersonId makes the order of the stored rows irrelevant. The Id is only
        // checked for being non-null because the cloud assigns it.
        var raw = (await registrations.GetRaw()).OrderBy(r => r.PersonId).Select(r => (r.Date, r.Id != null, r.WorkOrderId, r.PersonWorkOrderId, r.PersonId, r.Amount, r.BoxId, r.SectorId));
        // The expected amount is 4.0 + 2 × i, which gives 4 for p1 and 6 for p2, the same values
        // as were saved.
        Assert.Equal(new[] { "p1", "p2" }.Select((p, i) => (new DateTime(2025, 6, 3), true, "wo-1", "pw-" + p, p, 4.0 + 2 * i, "box-1", "s-1")), raw);

        // The order is saved while the token is still valid, so it exists in the cloud before the
        // deletion is tried.
        var order = await device.Get<IWorkOrderOnlineService>().Save(new WorkOrder { Date = DateTime.Today, SectorId = "s-1" });
        // With an expiry an hour ahead the token does not look expired, so no refresh is tried.
        // The deletion is expected to end in an UnauthorizedAccessException rather than a quiet
        // failure.
        var session = device.Get<ApplicationViewState>().Session;
        (session.AuthToken, session.ExpireTicks) = ("refused.token", DateTime.UtcNow.AddHours(1).Ticks);
        order!.IsDeleted = true;
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => device.Get<IWorkOrderOnlineService>().Save(order));
    }

    [Fact]
    public async Task ServerTimeIsUtcOnADeviceOutsideUtc()
    {
        var device = await new Device(cloud).SignIn();
        // TZ is process-wide, so the old value is kept here and restored in finally.
        var zone = Environment.GetEnvironmentVariable("TZ");
        try
        {
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            // ClearCachedData makes TimeZoneInfo.Local read the new TZ value instead of the zone
            // it cached earlier.
            TimeZoneInfo.ClearCachedData();
            var time = await device.Get<FarmManagement.Core.IServerTimeService>().GetServerTime();
            // Server time has to lie within a minute of DateTime.UtcNow, whatever the local zone
            // is.
            Assert.InRange(time!.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            // The cache is cleared again so that later tests in the process see the restored zone.
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public async Task UploadRefusedWhileTheSessionCannotBeRefreshedStaysUnsynchronised()
    {
        var device = await new Device(cloud).SignIn();
        // The expiry an hour ahead means no refresh is attempted, so the upload goes out with a
        // token the cloud does not accept.
        var session = device.Get<ApplicationViewState>().Session;
        (session.AuthToken, session.ExpireTicks) = ("revoked.token", DateTime.UtcNow.AddHours(1).Ticks);
        var order = new WorkOrder { Date = DateTime.Today, SectorId = "refused" };
        // The order is saved locally first, so it is in the unsynchronised list before the upload
        // is tried.
        await device.Get<WorkOrderHandler>().Save(order);

        Assert.False((await device.Get<WorkOrderHandler>().Upload(order)).Success);
        // A refused upload must leave the order listed as unsynchronised, not mark it as
        // synchronised.
        Assert.Contains(await device.Get<WorkOrderHandler>().GetUnSynchronized(), o => o.Id == order.Id);
    }

    /// <summary>The stand-in's sign-in service, with a refresh that succeeds but hands back no token.</summary>
    private sealed class RefreshWithoutToken(IAuthenticationService inner) : IAuthenticationService
    {
        public Task<AuthenticationResponse> Login(string username, string password) => inner.Login(username, password);
        /// <summary>
        /// The refresh reports success but returns null tokens and a zero expiry. Every other
        /// member passes straight to the real service.
        /// </summary>
        public Task<(bool IsSuccess, string AuthToken, string RefreshToken, int ExpireTime)> RefreshAuthentication(bool force = false) => Task.FromResult((true, (string)null!, (string)null!, 0));
        public AuthenticationResponse FormatForCurrentUser() => inner.FormatForCurrentUser();
        public Task<string> CreateAccount(Person person) => inner.CreateAccount(person);
        public Task ResetPassword(string email) => inner.ResetPassword(email);
    }

    [Fact]
    public async Task RefreshWithoutTokenSignsInAgainKeepingTheSession()
    {
        var device = await new Device(cloud).SignIn();
        var state = device.Get<ApplicationViewState>();
        // The handler is built by hand around the wrapper, so the only change from the registered
        // setup is the refresh.
        var handler = new AuthenticationHandler(new RefreshWithoutToken(device.Get<IAuthenticationService>()), state, device.Get<ISessionDataService>(), device);
        Assert.True((await handler.Login("admin@demofarm.example", "admin1234")).Ok);
        var session = state.Session;

        // The second refresh has to succeed as well after the first one fell back to signing in
        // again.
        Assert.True(await handler.RefreshAuthentication());
        Assert.True(await handler.RefreshAuthentication());

        // The session object must be the same one, still holding a token and the tenant key from
        // setup.
        Assert.Same(session, state.Session);
        Assert.Equal((true, "demofarm-api-key"), (state.Session.AuthToken != null, state.Session.TenantApiKey));
    }
}
