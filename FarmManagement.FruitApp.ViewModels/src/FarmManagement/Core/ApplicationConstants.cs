/*
 * Holds a fixed Android activity name as a compile-time string constant.
 */
namespace FarmManagement.Core
{
    public class ApplicationConstants
    {
        public const string AndroidActivityName = "com.meldalio.farmmanagement.MainActivity";
    }
}
