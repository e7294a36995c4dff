// Stand-in of the Silverlight runtime (controls and shapes): values only, nothing is drawn or heard.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// In this stub these are plain properties, not dependency properties as in Silverlight. Only
    /// the attached Canvas.Left and Canvas.Top go through SetValue and GetValue. Shapes, text and
    /// media are never drawn or played.
    /// </summary>
    public class Control : FrameworkElement
    {
        public double FontSize { get; set; } = 11;
        public Brush Foreground { get; set; }
    }
    public class ContentControl : Control { public object Content { get; set; } }
    public class Button : ContentControl { }
    public class ComboBoxItem : ContentControl { }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
        internal override IEnumerable<UIElement> Kids => [Content];
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new();
        internal override IEnumerable<UIElement> Kids => Children;
    }
    public class Canvas : Panel { public static readonly DependencyProperty LeftProperty = new() { Default = 0.0 }, TopProperty = new() { Default = 0.0 }; }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public double FontSize { get; set; } = 11;
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public class SelectionChangedEventArgs : EventArgs { }
    public class ComboBox : Control
    {
        int index = -1;
        public List<object> Items { get; } = new();
        public event SelectionChangedEventHandler SelectionChanged;
        public int SelectedIndex { get => index; set { if (index == value) return; index = value; SelectionChanged?.Invoke(this, new SelectionChangedEventArgs()); } }
    }

    public class Slider : Control
    {
        double value;
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        // As in Silverlight, the value stays within Minimum..Maximum.
        public double Value { get => value; set => this.value = Math.Max(Minimum, Math.Min(Maximum, value)); }
    }

    public class MediaElement : FrameworkElement
    {
        public Uri Source { get; set; }
        public bool AutoPlay { get; set; }
        public bool IsMuted { get; set; }
        public TimeSpan Position { get; set; }
        // host side: counts the plays that would be heard
        public int Plays { get; private set; }
        public void Play() { if (!IsMuted) Plays++; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        public bool IsOpen { get; set; }
        public UIElement Child { get; set; }
        internal override IEnumerable<UIElement> Kids => [Child];
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement { public Brush Fill { get; set; } }
    public class Polygon : Shape { public PointCollection Points { get; } = new(); }
    public class Rectangle : Shape { }
}
