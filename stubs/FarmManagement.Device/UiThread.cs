// Stands in for the phone's UI thread: one thread working a queue, serving as MAUI's dispatcher.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace FarmManagement.Device;

public sealed class UiThread : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int pending;

    // Receives what a queued action throws, as the platform hands it to the app's handler.
    public Action<Exception> Unhandled = e => Console.WriteLine($"! unhandled: {e}");

    public UiThread()
    {
        thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
        thread.Start();
    }

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new Context(this));
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception e) { Unhandled(e); }
            finally { Interlocked.Decrement(ref pending); }
        }
    }

    public bool IsIdle => Volatile.Read(ref pending) == 0;

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref pending);
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>
    /// Gives this UI thread's dispatcher to a caller on any thread, where MAUI gives null on a
    /// thread that has no dispatcher.
    /// </summary>
    public IDispatcher GetForCurrentThread() => this;

    // Runs a function on the UI thread and waits for its result.
    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired) return func();
        var done = new TaskCompletionSource<T>();
        Dispatch(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    sealed class Context(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => ui.Dispatch(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => ui.Invoke(() => { d(state); return 0; });
        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        System.Threading.Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(_ => ui.Dispatch(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
