namespace FarmManagement.MauiShared
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Tools.BootstrapTasks", "17.11.0.34")]
	public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
	{
	}
}
