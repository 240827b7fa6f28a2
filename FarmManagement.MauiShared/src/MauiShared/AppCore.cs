/*
 * Holds the static service scope and app instance, and drives startup. Init stores the app and
 * root provider and opens a scope. HandleInit runs the initialization engine and switches to the
 * setup, login or main page depending on its response. RestartApp replaces the scope, shows the
 * loading page and runs HandleInit again, and a successful setup or login also calls RestartApp,
 * looping back through the same flow. Get resolves services from the current scope, so scoped
 * services live until the next Reset.
 */
using FarmManagement.MauiShared.Pages;
using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Core.DotNetExtensions;
using Microsoft.Extensions.DependencyInjection;
namespace FarmManagement.MauiShared
{
    public class AppCore
    {
        /// <summary>
        /// Root provider stored by Init. Reset creates scopes from it, so Init must run before
        /// Reset, Get or RestartApp.
        /// </summary>
        private static IServiceProvider servicesProvider;

        private static IServiceScope scope;

        public static IFarmManagementApp Instance { get; set; } = null;

        /// <summary>
        /// Returns null for an unregistered type. Before Init has opened a scope, scope is null and
        /// the call throws.
        /// </summary>
        public static T Get<T>()
        {
            return scope.ServiceProvider.GetService<T>();
        }

        /// <summary>
        /// Errors while disposing the old scope are swallowed, so they cannot stop the new scope
        /// from being created. Scoped services of the old scope are disposed along with it.
        /// </summary>
        public static void Reset()
        {
            if (scope != null)
            {
                try
                {
                    scope.Dispose();
                }
                catch (Exception e) { }
            }

            scope = servicesProvider.CreateScope();
        }

        public static Task RestartApp()
        {
            // The returned task completes after the loading page is shown and HandleInit finishes.
            // If cleanup or resolving the page throws synchronously, it completes at once.
            var resultSource = new TaskCompletionSource();

            var result = resultSource.Task;

            Reset();

            try
            {
                Instance.DoCleanup();

                var loading = Get<LoadingPage>();

                Instance.SwitchPage(loading).ContinueWith((t) =>
                {
                    HandleInit().ContinueWith((a) => resultSource.SetResult());
                });
            }
            catch { resultSource.SetResult(); }

            return result;
        }

        public static void Init(IFarmManagementApp app, IServiceProvider provider)
        {
            Instance = app;

            servicesProvider = provider;

            Reset();
        }

        public static void Window_Stopped()
        {
            if (Instance.MainPage is IMauiResumableComponent resumable)
            {
                resumable.ApplicationStopped();
            }
        }

        public static void Window_Resumed()
        {
            if (Instance.MainPage is IMauiResumableComponent resumable)
            {
                resumable.ApplicationResumed();
            }
        }

        private static async Task DoHandleInit()
        {
            var engine = Get<InitializationEngine>();

            // Errors from CheckAndUpdate appear as the loading message but do not stop
            // initialization from running.
            SetLoadingMessage("....");

            try
            {
                await engine.CheckAndUpdate();
            }
            catch(Exception e)
            {
                SetLoadingMessage(e.Message);
            }

            // SetLoadingMessage serves as the progress callback, and the call is wrapped in RunFor
            // with a three-minute span.
            var response = await engine.Initialize(false, SetLoadingMessage, false).RunFor(TimeSpan.FromMinutes(3));

            switch (response)
            {
                case InitializationResponse.SetupRequired:
                    var setup = Get<SetupPage>();

                    setup.OnSetupSuccess += (e, a) =>
                    {
                        RestartApp();
                    };

                    await Instance.SwitchPage(setup);

                    break;
                case InitializationResponse.Unauthorized:

                    var login = Get<LoginPage>();

                    login.OnLoginSuccess += (e, a) =>
                    {
                        RestartApp();
                    };

                    await Instance.SwitchPage(login);

                    break;
                case InitializationResponse.Ok:

                    var main = await Instance.GetMainPage();

                    await Instance.SwitchPage(main);
                    break;
                // Any other response hands control to the app instance's own restart.
                default:
                    Instance.RestartApp();
                    break;
            }
        }

        public static async Task HandleInit()
        {
            try
            {
                await DoHandleInit();
            }
            catch (Exception e)
            {
                await Get<ErrorLogHandler>().Log(e);

                Instance.RestartApp();
            }
        }

        /// <summary>
        /// Messages are dropped unless the loading page is the current main page.
        /// </summary>
        private static void SetLoadingMessage(string message)
        {
            if (Instance.MainPage is LoadingPage loading) loading.SetActivity(message);
        }
    }
}
