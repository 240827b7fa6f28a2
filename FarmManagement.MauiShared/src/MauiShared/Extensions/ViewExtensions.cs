/*
 * Adds a tap handler that ignores sender and arguments.
 */
namespace FarmManagement.MauiShared.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>Runs the action when the view is tapped.</summary>
        public static T TapGesture<T>(this T @this, Action action) where T : View
        {
            var tap = new TapGestureRecognizer();

            tap.Tapped += (s, e) => action();

            @this.GestureRecognizers.Add(tap);

            // Returns the same view, so the call chains.
            return @this;
        }
    }
}
