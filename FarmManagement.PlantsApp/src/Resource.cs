/*
 * Exposes the generated Android resource constants under the app's namespace by inheriting them.
 */
using _Microsoft.Android.Resource.Designer;

namespace FarmManagement.Plants;

public class Resource : ResourceConstant
{
}
