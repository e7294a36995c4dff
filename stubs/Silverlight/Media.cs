// Stand-in of the Silverlight runtime (media, input, threading, browser bridge): no rendering.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    /// <summary>
    /// Brushes, colours, images and input types only carry their values. Dispatcher work and timer
    /// ticks run on a virtual clock rather than a UI thread: they happen only when the host calls
    /// Run or Advance, unlike Silverlight, where they fire by themselves as real time passes.
    /// </summary>
    public class Brush { }
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; }
    }
    public record struct Color(byte A, byte R, byte G, byte B);
    public static class Colors
    {
        public static readonly Color Black = new(255, 0, 0, 0), Blue = new(255, 0, 0, 255), Green = new(255, 0, 128, 0), Red = new(255, 255, 0, 0),
            Purple = new(255, 128, 0, 128), Brown = new(255, 165, 42, 42), Cyan = new(255, 0, 255, 255), Yellow = new(255, 255, 255, 0);
    }
    public class ImageSource { }
    public class ImageBrush : Brush { public ImageSource ImageSource { get; set; } }
    public class PointCollection : List<Point> { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public class MouseEventArgs : EventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
    public class Cursor { }
    public static class Cursors { public static readonly Cursor Hand = new(); }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly Queue<Action> queued = new();
        public void BeginInvoke(Action a) => queued.Enqueue(a);
        // host side: runs one piece of input, then the work it queued; what throws goes to Application.UnhandledException
        public void Run(Action input)
        {
            for (var a = input; a != null; a = queued.Count > 0 ? queued.Dequeue() : null)
            {
                try { a(); }
                catch (Exception ex)
                {
                    var e = new ApplicationUnhandledExceptionEventArgs(ex);
                    Application.Current?.Report(e);
                    if (!e.Handled) throw;
                }
            }
        }
    }

    public class DispatcherTimer
    {
        static readonly List<DispatcherTimer> running = new();
        static TimeSpan now;
        TimeSpan next;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        public void Start() { next = now + Interval; if (!running.Contains(this)) running.Add(this); }
        public void Stop() => running.Remove(this);
        // host side: lets time pass; each running timer ticks once per whole interval
        public static void Advance(TimeSpan span)
        {
            var end = now + span;
            for (DispatcherTimer t; (t = running.Where(r => r.next <= end).MinBy(r => r.next)) != null; )
            {
                now = t.next;
                t.next += t.Interval;
                Deployment.Current.Dispatcher.Run(() => t.Tick?.Invoke(t, EventArgs.Empty));
            }
            now = end;
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage { public static HtmlWindow Window { get; } = new(); }
    // The page's script bridge: the script is written to the console, as a browser console would show it.
    public class HtmlWindow { public object Eval(string code) { Console.WriteLine(code); return null; } }
}
