using FarmManagement.Firebase;
using FarmManagement.Firebase.Auth;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.Services;
using FarmManagement.Models;
using FarmManagement.Models.Authentication;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;

namespace FarmManagement.Tests;

/// <summary>006's services against the Firebase stand-ins on a temporary cloud folder holding the seed.</summary>
[Collection("CloudFolder")]
public class CloudTests : IDisposable
{
    private readonly ApplicationViewState state = new() { Session = new UserSession() };
    private readonly string folder = Directory.CreateTempSubdirectory("cloud").FullName;

    public CloudTests()
    {
        Core.VersionNumberHelper.VersionAssembly = typeof(CloudTests).Assembly; // as the apps' App does
        Environment.SetEnvironmentVariable("FARMMANAGEMENT_CLOUD_DIR", folder);
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "seed")))
            root = root.Parent!;
        foreach (var file in Directory.GetFiles(Path.Combine(root.FullName, "stubs", "seed")))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
    }

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public async Task TenantSetupResolvesSeededTenantAndRefusesWrongToken()
    {
        var tenant = await new FirebaseTenantSetupHandler().Setup("demofarm", "demofarm-token");
        Assert.Equal("https://demofarm.example/", tenant.TenantApiUrl);
        Assert.Equal("demofarm-api-key", tenant.TenantApiKey);
        Assert.Null(await new FirebaseTenantSetupHandler().Setup("demofarm", "wrong-token"));
    }

    [Fact]
    public async Task LoginWithSeededAdminGivesTokensAndWrongPasswordFails()
    {
        var handler = await SetupTenant();
        var response = await handler.Login("admin@demofarm.example", "admin1234");
        Assert.True(response.Ok);
        Assert.NotEmpty(response.RefreshToken);

        state.Session.RefreshToken = response.RefreshToken;
        var (refreshed, token, _, _) = await handler.RefreshAuthentication(true);
        Assert.True(refreshed && token.Length > 0);

        var wrong = await handler.Login("admin@demofarm.example", "wrong");
        Assert.False(wrong.Ok);
        Assert.Null(wrong.AuthToken);
    }

    [Fact]
    public async Task UploadedWorkOrderIsReturnedForItsTimeWindowOnly()
    {
        await LoginAdmin();
        var service = new WorkOrderDataService(Connection(), new FirebaseViewModelBuilder());
        var before = DateTime.Now;

        var saved = await service.Save(new WorkOrder { Date = DateTime.Today, SectorId = "sector-1", Open = true });

        var now = await service.GetChanges(before.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Contains(now, w => w.Id == saved!.Id && w.SectorId == "sector-1");
        var earlier = await service.GetChanges(before.AddDays(-2), before.AddDays(-1));
        Assert.DoesNotContain(earlier, w => w.Id == saved!.Id);
    }

    [Fact]
    public async Task PlantOrderWithCropLinesRoundTrips()
    {
        await LoginAdmin();
        var service = new FarmManagement.Firebase.Services.Plants.PlantOrderOnlineService(Connection(), new FirebaseViewModelBuilder());
        var crop = new Models.Plants.PlantOrderCrop { Crop = new() { CropId = "crop-1", CropVarietyId = "v-2" }, Amount = 40, Price = 1.5 };

        await service.Save(new Models.Plants.PlantOrder { RelationId = "relation-1", Crops = [crop] });

        var order = Assert.Single(await service.GetChanges(DateTime.Today.AddDays(-1)));
        Assert.Equal(("crop-1", "v-2", 40), (order.Crops[0].Crop.CropId, order.Crops[0].Crop.CropVarietyId, order.Crops[0].Amount));
    }

    [Fact]
    public async Task RequestWithTokenNotIssuedBySignInIsUnauthorized()
    {
        await LoginAdmin();
        state.Session.AuthToken = "not.issued";
        var service = new WorkOrderDataService(Connection(), new FirebaseViewModelBuilder());
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => service.GetChanges(DateTime.Today));
    }

    private async Task<FirebaseAuthenticationHandler> SetupTenant()
    {
        var tenant = await new FirebaseTenantSetupHandler().Setup("demofarm", "demofarm-token");
        state.Session.TenantApiUrl = tenant.TenantApiUrl;
        state.Session.TenantApiKey = tenant.TenantApiKey;
        return new FirebaseAuthenticationHandler(state, new TokenHelper(state));
    }

    private async Task LoginAdmin()
    {
        var response = await (await SetupTenant()).Login("admin@demofarm.example", "admin1234");
        (state.Session.AuthToken, state.Session.AuthId) = (response.AuthToken, response.AuthId);
        state.CurrentUser = new Account { AuthId = response.AuthId };
    }

    private FirebaseDatabaseConnection Connection() => new(new TokenHelper(state), new NoRefresh(), null!, state);

    /// <summary>Stands for 002's handler (not in the build yet): the test's token is fresh, so no refresh.</summary>
    private class NoRefresh : IAuthenticationHandler
    {
        public Task<bool> RefreshAuthentication(bool force = false, bool saveSession = false) => Task.FromResult(false);
        public Task<string> CreateAccount(Person person) => throw new NotSupportedException();
        public Task<AuthenticationResponse> Login(string userName, string userPassword, bool saveSession = false) => throw new NotSupportedException();
        public Task<bool> LogOff() => throw new NotSupportedException();
        public Task ResetPassword(string userName) => throw new NotSupportedException();
    }
}
