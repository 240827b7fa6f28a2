// Stand-in for the toolkit's Popup view and the namespaces the callers import
// (CommunityToolkit.Maui.Extensions, CommunityToolkit.Maui.Core.Extensions).
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
    }
}

// The callers import these namespaces but use none of their members.
namespace CommunityToolkit.Maui.Extensions
{
    internal static class NamespaceHolder { }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    internal static class NamespaceHolder { }
}
