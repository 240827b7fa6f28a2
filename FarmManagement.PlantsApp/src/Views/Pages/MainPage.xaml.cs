/*
 * Displays the home page, binding it to an injected view model and asking that view model to load
 * its data once the page's Loaded event fires.
 */
namespace FarmManagement.Plants.Views.Pages
{
    public partial class MainPage : global::Microsoft.Maui.Controls.ContentPage
    {
        public const string Tab = "home";
        public const string Path = "home/page";

        private readonly MainPageViewModel viewModel;

        public MainPage(MainPageViewModel viewModel)
        {
            InitializeComponent();
            Loaded += MainPage_Loaded;
            BindingContext = viewModel;
            this.viewModel = viewModel;
        }

        private void MainPage_Loaded(object sender, global::System.EventArgs e)
        {
            // Runs on each Loaded event, so Load is called again whenever the page is reloaded.
            viewModel.Load();
        }
    }
}
