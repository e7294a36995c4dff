// Stand-in of the Silverlight runtime (System.Windows); members marked "host side" are the plug-in's part.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// Application, element and property types keep only values. The members marked host side act
    /// for the plug-in. They run startup, exit and each piece of input through the one Deployment
    /// dispatcher, which hands anything thrown to Application.Current's UnhandledException
    /// handlers.
    /// </summary>
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
    public class StartupEventArgs : EventArgs { }
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex) { ExceptionObject = ex; }
        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application() { Current = this; }
        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new();
        public UIElement RootVisual { get; set; }
        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public static void LoadComponent(object component, Uri resourceLocator) => Xaml.Load(component, resourceLocator);
        // host side: the plug-in starts and ends the application and hands it what its handlers throw
        public void Start() => Deployment.Current.Dispatcher.Run(() => Startup?.Invoke(this, new StartupEventArgs()));
        public void End() => Deployment.Current.Dispatcher.Run(() => Exit?.Invoke(this, EventArgs.Empty));
        internal void Report(ApplicationUnhandledExceptionEventArgs e) => UnhandledException?.Invoke(this, e);
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new();
        public Dispatcher Dispatcher { get; } = new();
    }

    public class ResourceDictionary : Dictionary<object, object> { }
    public class Style
    {
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; } = new();
    }
    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public class DependencyProperty { internal object Default; }
    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new();
        public void SetValue(DependencyProperty dp, object value) => values[dp] = value;
        public object GetValue(DependencyProperty dp) => values.GetValueOrDefault(dp, dp.Default);
    }

    public enum Visibility { Visible, Collapsed }
    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseEventHandler MouseEnter, MouseLeave;
        internal virtual IEnumerable<UIElement> Kids => [];
        // host side: input reaches an element only while it is shown, and runs on the dispatcher
        public void Deliver(Action input) { if (Shown(Application.Current.RootVisual).Contains(this)) Deployment.Current.Dispatcher.Run(input); }
        public void Click() => Deliver(() => MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs()));
        public void Enter() => Deliver(() => MouseEnter?.Invoke(this, new MouseEventArgs()));
        public void Leave() => Deliver(() => MouseLeave?.Invoke(this, new MouseEventArgs()));
        static IEnumerable<UIElement> Shown(UIElement e) => e.Visibility == Visibility.Collapsed || e is Popup { IsOpen: false } ? [] : e.Kids.SelectMany(Shown).Prepend(e);
    }

    public class FrameworkElement : UIElement
    {
        Style style;
        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Cursor Cursor { get; set; }
        /// <summary>
        /// Unlike Silverlight, where a local value outranks the style's value, assigning Style here
        /// writes each setter over whatever the property already held.
        /// </summary>
        public Style Style { get => style; set { style = value; foreach (var s in value.Setters) Xaml.Set(this, s.Property, s.Value); } }
        public object FindName(string name) => Name == name ? this : Kids.OfType<FrameworkElement>().Select(k => k.FindName(name)).FirstOrDefault(f => f != null);
    }
}
