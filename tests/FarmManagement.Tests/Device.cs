/*
 * Cloud copies the seed files into a new temporary folder and points the process-wide cloud
 * setting at it. Device builds one phone's service container from the shared registrations plus
 * itself, and answers the platform interfaces with plain fields and lists that tests can set or
 * read. A Device given a Cloud keeps its SQLite folder inside the cloud folder, so the Cloud has
 * to be created first and disposed last. The Device constructor loads the session that is stored
 * in its folder, which is empty for a new folder.
 */
using FarmManagement.Business;
using FarmManagement.Business.Auth;
using FarmManagement.Business.Interfaces;
using FarmManagement.Business.Synchronisation;
using FarmManagement.Core;
using FarmManagement.Dependencies;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Tests;

/// <summary>A temporary cloud folder holding the seed, named by the stand-in's setting (one at a time: collection).</summary>
public sealed class Cloud : IDisposable
{
    /// <summary>
    /// A field initialiser runs before the constructor body, so the folder already exists when the
    /// setting is pointed at it.
    /// </summary>
    public readonly string Folder = Directory.CreateTempSubdirectory("cloud").FullName;

    public Cloud()
    {
        VersionNumberHelper.VersionAssembly = typeof(Cloud).Assembly; // as the apps' App does
        // Every device and service in the process reads this one variable, which is why the tests
        // that use it share a collection.
        Environment.SetEnvironmentVariable("FARMMANAGEMENT_CLOUD_DIR", Folder);
        // The search walks up from the test output folder to the nearest ancestor that holds
        // stubs/seed.
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "seed")))
            root = root.Parent!;
        // Only the files directly in the seed folder are copied; subfolders are not.
        foreach (var file in Directory.GetFiles(Path.Combine(root.FullName, "stubs", "seed")))
            File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
    }

    /// <summary>
    /// The recursive delete also removes the device folders created inside this one.
    /// </summary>
    public void Dispose() => Directory.Delete(Folder, true);
}

/// <summary>
/// Tests in one xUnit collection do not run in parallel with each other.
/// </summary>
[CollectionDefinition("Cloud")]
public class CloudCollection { }

/// <summary>One phone: the services as FarmManagement.Dependencies registers them and the Fruit app adds, with the MAUI layer's parts played here, on its own SQLite folder.</summary>
public sealed class Device : IDisposable, IAppPreferences, INetworkState, IApplicationControl, IDevicePreferenceHandler, INotificationCenter, IPageChangeNotificationHandler, IUpdateHandler, IPopupHandler
{
    private readonly string folder;
    private readonly Dictionary<string, string> preferences = [];
    public bool Online = true;
    public readonly List<string> ChangedWork = [];
    public bool UpdateOffered, UpdateAccepted;
    public readonly List<string> Questions = [];
    public int Updates;
    public readonly IServiceProvider Services;

    /// <summary>Its SQLite folder lies in the cloud folder when given (removed with it), else in its own temporary folder.</summary>
    public Device(Cloud? cloud = null, bool plants = false)
    {
        // The "N" format gives 32 hex digits with no dashes, so each device gets its own folder
        // name inside the cloud folder.
        folder = cloud == null ? Directory.CreateTempSubdirectory("device").FullName : Directory.CreateDirectory(Path.Combine(cloud.Folder, Guid.NewGuid().ToString("N"))).FullName;
        var services = new ServiceCollection().UseFarmManagementServices();
        // The device is registered for every interface it implements except IDisposable, so each
        // of them resolves to this same object.
        foreach (var type in typeof(Device).GetInterfaces().Except([typeof(IDisposable)]))
            services.AddSingleton(type, this);
        // The plants flag chooses which synchronisation handlers the container resolves.
        if (plants)
            services.AddScoped<IApplicationPartSynchronizationHandler, PlantSynchronizationHandler>().AddScoped<PlantDataSynchronizationHandler>();
        else
            services.AddScoped<IApplicationPartSynchronizationHandler, FruitSynchronizationHandler>().AddScoped<FruitDataSynchronizationHandler>();
        // A single scope is created and kept, so scoped services last as long as the device does.
        Services = services.BuildServiceProvider().CreateScope().ServiceProvider;
        // The stored session is loaded before any test runs; Wait blocks the constructor until
        // that is done.
        Get<AuthenticationEngine>().ApplyUserSession().Wait();
    }

    public void Dispose() => Directory.Delete(folder, true);

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Tenant setup and login of a seeded user (the admin unless named), as the setup and login pages do.</summary>
    public async Task<Device> SignIn(string user = "admin@demofarm.example", string password = "admin1234")
    {
        Assert.True(await Get<SetupHandler>().Setup("demofarm", "demofarm-token"));
        Assert.True((await Get<AuthenticationEngine>().Login(user, password)).Response.Ok);
        return this;
    }

    public string DataDirectory() => folder;
    /// <summary>
    /// Tests can set Online to false to make the device report that it has no internet.
    /// </summary>
    public Task<bool> HasInternet() => Task.FromResult(Online);
    public void Exit() { }
    /// <summary>
    /// Preferences are held only in memory and are lost with the object.
    /// </summary>
    public string Get(string name, string defaultValue = null!) => preferences.GetValueOrDefault(name, defaultValue);
    public void Set(string name, string value) => preferences[name] = value;
    public Task Alert(string message) => Task.CompletedTask;
    public void Message(string message, MessageDuration duration = MessageDuration.Short) { }
    public void WorkChanges(IEnumerable<string> ids) => ChangedWork.AddRange(ids);
    /// <summary>
    /// Tests set UpdateOffered and UpdateAccepted to steer the update check and the answer to its
    /// question.
    /// </summary>
    public Task<bool> CheckForUpdate() => Task.FromResult(UpdateOffered);
    /// <summary>
    /// Each call adds one to Updates and reports success.
    /// </summary>
    public Task<bool> Update() => Task.FromResult(++Updates > 0);
    public Task<bool> QuestionPopup(string question) { Questions.Add(question); return Task.FromResult(UpdateAccepted); }
    /// <summary>
    /// These members throw, so any path that reaches them fails the test.
    /// </summary>
    public Task<bool> Confirm(string title, string message) => throw new NotSupportedException();
    public T CreatePopup<T>() where T : IAwaitablePopupPage => throw new NotSupportedException();
    public Task Notify(string title, string message) => throw new NotSupportedException();
}
