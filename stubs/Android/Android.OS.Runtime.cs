// Stand-in for Android.OS (the device's SDK level) and Android.Runtime (handle ownership and the
// unhandled-exception raiser that the device program raises).
namespace Android.OS
{
    public enum BuildVersionCodes { O = 26, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public class RaiseThrowableEventArgs(Exception exception) : EventArgs
    {
        public Exception Exception { get; } = exception;
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs>? UnhandledExceptionRaiser;

        // Hands an exception the app did not catch to the handlers; true when one marked it handled.
        public static bool RaiseThrowable(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    // Stand-in for the generated Android resource designer classes (no Android resources here).
    public class ResourceConstant { }

    public class Resource : ResourceConstant { }
}
