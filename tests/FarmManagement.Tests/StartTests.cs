/*
 * Runs the apps through start, setup, login, sign-out, version checks, start links, resume and
 * crash handling in an AppHarness. The screen is driven with text commands such as "wait", "type",
 * "tap" and "ok", and what is shown is read from app.Screen or from the text that Run returns. The
 * update test uses a bare Cloud and Device instead of a harness.
 */
using FarmManagement.Business.Data;
using FarmManagement.Core;
using FarmManagement.Models;
using FarmManagement.Models.Core;

namespace FarmManagement.Tests;

/// <summary>Start, setup, login, shell by role, sign-out, start link and crash logging, as the device program runs them.</summary>
[Collection("Cloud")]
public class StartTests
{
    [Fact]
    public void Fruit_starts_on_setup_refuses_a_wrong_token_and_starts_again_on_login()
    {
        using var app = new AppHarness("fruit");
        // The fruit app shows LoadingPage while waiting for setup, whereas plants shows SetupPage.
        Assert.Contains("== LoadingPage", app.Run("wait Setup_Button"));
        app.Run("type Setup_CompanyId demofarm", "type Setup_CompanyToken wrong", "tap Setup_Button");
        // A wrong token keeps the app on setup, with "Error" shown in Setup_Message.
        Assert.Contains("#Setup_Message \"Error\"", app.Screen);
        app.Run("type Setup_CompanyToken demofarm-token", "tap Setup_Button", "wait Login_Button");
        // Started again in the same harness, it opens on login, so the setup done before was kept.
        Assert.Contains("LoginPage", app.Start("fruit").Run("wait Login_Button"));
    }

    [Fact]
    public void Plants_starts_on_setup_then_login()
    {
        using var app = new AppHarness("plants");
        Assert.Contains("== SetupPage", app.Run("wait Setup_Button"));
        app.Run("type Setup_CompanyId demofarm", "type Setup_CompanyToken demofarm-token", "tap Setup_Button", "wait Login_Button");
        Assert.Contains("== LoginPage", app.Screen);
    }

    [Fact]
    public void Login_refuses_an_empty_field_and_a_wrong_password()
    {
        using var app = new AppHarness("fruit");
        // A password with an empty user name is refused as EMAIL_NOT_FOUND.
        app.Run("wait Setup_Button", "type Setup_CompanyId demofarm", "type Setup_CompanyToken demofarm-token", "tap Setup_Button",
            "wait Login_Button", "type Login_Password admin1234", "tap Login_Button");
        Assert.Contains("#Login_Message \"EMAIL_NOT_FOUND\"", app.Screen);
        app.Run("type Login_UserName admin@demofarm.example", "type Login_Password wrong", "tap Login_Button");
        Assert.Contains("#Login_Message \"INVALID_PASSWORD\"", app.Screen);
        app.Run("type Login_Password admin1234", "tap Login_Button", "wait signoutButton");
        Assert.Equal("admin@demofarm.example", app.Get<ApplicationViewState>().CurrentUser.Email);
    }

    [Theory]
    [InlineData("fruit", "admin@demofarm.example", "admin1234", true)]
    [InlineData("fruit", "office@demofarm.example", "office1234", false)]
    [InlineData("plants", "admin@demofarm.example", "admin1234", true)]
    [InlineData("plants", "office@demofarm.example", "office1234", false)]
    public void Shell_shows_the_field_tabs_to_team_leaders_only(string appName, string user, string password, bool fieldTabs)
    {
        using var app = new AppHarness(appName);
        app.SignIn(user, password);
        var screen = app.Screen;
        Assert.Contains("#signoutButton", screen);
        // The field tab is "#tabWork" in fruit and the "Planting" text in plants; the admin rows
        // expect it to be shown, the office rows not.
        Assert.Equal(fieldTabs, screen.Contains(appName == "fruit" ? "#tabWork" : "Planting"));
    }

    [Fact]
    public void Sign_out_asks_and_keeps_the_tenant()
    {
        using var app = new AppHarness("plants");
        app.SignIn();
        // Answering No leaves the user signed in.
        app.Run("tap signoutButton", "tap No");
        Assert.Contains("#signoutButton", app.Screen);
        app.Run("tap signoutButton", "tap Yes", "wait Login_Button");
        Assert.Contains("== LoginPage", app.Screen);
        Assert.Null(app.Get<ApplicationViewState>().Session.AuthToken);
        // Sign-out clears the auth token but keeps the tenant key, so the app returns to login
        // rather than setup.
        Assert.Equal("demofarm-api-key", app.Get<ApplicationViewState>().Session.TenantApiKey);
    }

    [Fact]
    public void A_required_version_above_the_build_stops_the_app_with_the_update_alert()
    {
        using var app = new AppHarness("fruit");
        var tenant = Path.Combine(app.Cloud.Folder, "demofarm.example.json");
        // Inserts a requiredVersion of "999.0" ahead of the "accounts" key in the tenant file held
        // in the cloud folder.
        File.WriteAllText(tenant, File.ReadAllText(tenant).Replace("\"accounts\"", "\"requiredVersion\": \"999.0\", \"accounts\""));
        var shown = app.Run("wait Setup_Button", "type Setup_CompanyId demofarm", "type Setup_CompanyToken demofarm-token", "tap Setup_Button",
            "wait Login_Button", "type Login_UserName admin@demofarm.example", "type Login_Password admin1234", "tap Login_Button", "wait Please update the app");
        // The alert is up but the app has not ended before it is confirmed.
        Assert.False(app.Phone.Ended);
        Assert.Contains("This version of the app is no longer supported. Please update the app.", shown);
        app.Run("ok");
        // After "ok", waits up to 30 s for the phone to end the app.
        Assert.True(SpinWait.SpinUntil(() => app.Phone.Ended, TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public async Task An_offered_update_is_asked_about_once_a_process_and_installed_only_when_accepted()
    {
        using var cloud = new Cloud();
        using var device = new Device(cloud);
        device.UpdateOffered = true;
        foreach (var accepted in new[] { false, true })
        {
            // Clears the once-per-process record, so each pass acts as a fresh process.
            AppHarness.ForgetUpdateCheck(); // a new process
            device.UpdateAccepted = accepted;
            // In each pass the first check asks and returns true, and the second returns false;
            // two passes give two questions, and only the accepted pass installs.
            Assert.True(await device.Get<Business.InitializationEngine>().CheckAndUpdate());
            Assert.False(await device.Get<Business.InitializationEngine>().CheckAndUpdate());
        }
        Assert.Equal(2, device.Questions.Count);
        Assert.Equal(1, device.Updates);
    }

    [Theory]
    [InlineData("dbname=test.db&disableSync=1", "test.db")]
    [InlineData("dbname=../test.db", "FarmManagement.db3")]
    public void Start_link_names_the_database_file_and_turns_sync_off(string link, string dbFile)
    {
        using var app = new AppHarness("fruit", link);
        app.Run("wait Setup_Button");
        // Every database-like file under the phone folder is listed, and exactly the expected one
        // must exist.
        Assert.Equal([dbFile], Directory.GetFiles(Path.Combine(app.Cloud.Folder, "phone"), "*.*db*", SearchOption.AllDirectories).Select(Path.GetFileName));
        Assert.Equal(link.Contains("disableSync"), EnvironmentSettings.DisableUploadSync);
    }

    [Fact]
    public async Task Resume_reloads_my_work()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        app.Run("tap tabWork", "wait Date_Next");
        var location = new HarvestLocation { Name = "Test field" };
        await app.Get<HarvestLocationHandler>().Save(location);
        var sector = new HarvestSector { Name = "T7", LocationId = location.Id };
        await app.Get<HarvestSectorHandler>().Save(sector);
        var me = app.Get<ApplicationViewState>().CurrentUser;
        await app.Get<WorkOrderHandler>().Save(new WorkOrder { Date = DateTime.Today, Created = DateTime.Now, Open = true, AssignedLeaderId = me.Id, AssignedLeaderPersonId = me.PersonId, SectorId = sector.Id });
        // The order was saved after the work tab loaded, so it is not shown until resume reloads
        // the work.
        Assert.DoesNotContain("T7", app.Run("stop"));
        app.Run("resume", "wait T7");
        Assert.Contains("T7", app.Screen);
    }

    [Fact]
    public async Task Crash_is_logged_and_shown()
    {
        using var app = new AppHarness("fruit", "disableSync=1");
        // A crash before any shell page is only logged; the app keeps running and no crash
        // escapes.
        app.Run("wait Setup_Button", "crash", "show"); // before any shell page exists: logged, no alert, the app lives on
        Assert.Empty(app.Crashes);
        app.SignIn();
        // Once signed in, a crash shows an alert, and Crashes stays empty.
        Assert.Contains("[alert] crash typed on the device: error has been logged", app.Run("crash", "wait error has been logged"));
        Assert.Empty(app.Crashes);
        // The crash message is stored as an unsynchronized error log entry.
        Assert.Contains(await app.Get<ErrorLogHandler>().GetUnSynchronized(), e => e.Message == "crash typed on the device");
    }
}
