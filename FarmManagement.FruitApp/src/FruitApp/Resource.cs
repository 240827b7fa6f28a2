/*
 * Empty subclass, so the Android resource designer's inherited static constants can be reached
 * through this namespace.
 */
namespace FarmManagement.FruitApp
{
    public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
    {
    }
}
