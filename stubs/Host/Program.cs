// Stand-in for the browser plug-in: starts mines.App, hands typed input to the page and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

var app = new mines.App();
app.Start();
var page = (UserControl)app.RootVisual;
var root = (Canvas)page.Content;
var sound = (MediaElement)page.FindName("mmove");
Show();
for (string line; (line = Console.ReadLine()) != null; )
{
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0)
        continue;
    var plays = sound.Plays;
    var target = w.Length > 1 ? page.FindName(w[1]) : null;
    var arg = w.Length > 2 ? w[2] : "";
    switch (w[0], target)
    {
        case ("click", UIElement e): e.Click(); break;
        case ("enter", UIElement e): e.Enter(); break;
        case ("leave", UIElement e): e.Leave(); break;
        case ("select", ComboBox b) when int.TryParse(arg, out var n) && n >= 0 && n < b.Items.Count: b.Deliver(() => b.SelectedIndex = n); break;
        case ("set", Slider s) when double.TryParse(arg, out var v): s.Deliver(() => s.Value = v); break;
        case ("wait", _) when w.Length > 1 && uint.TryParse(w[1], out var secs): DispatcherTimer.Advance(TimeSpan.FromSeconds(secs)); break;
        default: Console.WriteLine("unknown command or name: " + line); continue;
    }
    // What the targeted button shows: a text's size, a button image's size and picture.
    if (target is TextBlock text)
        Console.WriteLine($"{w[1]}: size {text.FontSize}");
    if (target is Rectangle rect)
        Console.WriteLine($"{w[1]}: {rect.Width}x{rect.Height} {((rect.Fill as ImageBrush)?.ImageSource as BitmapImage)?.UriSource}");
    Show();
    if (sound.Plays > plays)
        Console.WriteLine("(click sound)");
}
app.End();

// The open popups with their texts, the timer, and the board: # covered, * mine cover, . opened blank.
void Show()
{
    foreach (var p in root.Children.OfType<Popup>().Where(p => p.IsOpen))
        Console.WriteLine($"[{p.Name}] " + string.Join(" | ", Texts(p.Child)));
    Console.WriteLine("timer " + ((TextBlock)page.FindName("gtimer")).Text);
    var tiles = root.Children.OfType<Button>().Zip(root.Children.OfType<Polygon>()).Where(t => t.First.Visibility == Visibility.Visible).ToList();
    double At(UIElement e, DependencyProperty dp) => (double)e.GetValue(dp);
    // Rows and columns come from the tiles' positions; odd columns sit 20 lower in the same row.
    foreach (var row in tiles.GroupBy(t => (int)((At(t.First, Canvas.TopProperty) - tiles.Min(u => At(u.First, Canvas.TopProperty))) / 40)))
        Console.WriteLine(string.Concat(row.GroupBy(t => At(t.First, Canvas.LeftProperty)).OrderBy(c => c.Key).Select(c => c.Last()).Select(t =>
            t.Second.Visibility == Visibility.Visible ? (t.Second.Fill is ImageBrush { ImageSource: BitmapImage { UriSource.OriginalString: "m.png" } } ? " *" : " #")
            : t.First.Content as string == "" ? " ." : " " + t.First.Content)));
}

IEnumerable<string> Texts(UIElement e) => e switch
{
    TextBlock t => [t.Text],
    ComboBox b => [$"{b.Name} {((ContentControl)b.Items[b.SelectedIndex]).Content}"],
    Slider s => [$"{s.Name} {s.Value} ({s.Minimum}-{s.Maximum})"],
    Panel p => p.Children.SelectMany(Texts),
    _ => []
};
