// Stand-in of Silverlight's XAML reader: builds an embedded view's tree on its root, covering what App.xaml and Page.xaml use.
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Reads an embedded XAML resource onto an existing root by reflection. Each element becomes an
    /// instance of the public type with that simple name in this reader's assembly. Attributes
    /// become properties, attached Canvas values or handlers on the root. Child elements go into
    /// the parent's content or collection. Unlike Silverlight's parser, it has no markup extensions
    /// and no type converters beyond those in Set.
    /// </summary>
    static class Xaml
    {
        internal static void Load(object root, Uri uri)
        {
            using var stream = root.GetType().Assembly.GetManifestResourceStream(uri.OriginalString.Split(";component/")[1]);
            Fill(root, XElement.Load(stream), root);
        }

        static Type TypeNamed(string name) => typeof(Xaml).Assembly.GetTypes().First(t => t.IsPublic && t.Name == name);

        static object Build(XElement x, object root)
        {
            var o = Activator.CreateInstance(TypeNamed(x.Name.LocalName));
            Fill(o, x, root);
            return o;
        }

        // Attributes set properties, attached Canvas positions and event handlers of the root; x:Name also fills the root's field.
        static void Fill(object o, XElement x, object root)
        {
            foreach (var a in x.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.LocalName is not ("Class" or "Key")))
            {
                var name = a.Name.LocalName.Split('.');
                var ev = o.GetType().GetEvent(name[0]);
                if (name[0] == "Name")
                    root.GetType().GetField(a.Value, BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(root, o);
                if (ev != null)
                    ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, a.Value));
                else if (name.Length == 2)
                    ((DependencyObject)o).SetValue((DependencyProperty)TypeNamed(name[0]).GetField(name[1] + "Property").GetValue(null), double.Parse(a.Value, CultureInfo.InvariantCulture));
                else
                    Set(o, name[0], a.Value);
            }
            foreach (var c in x.Elements())
            {
                var name = c.Name.LocalName.Split('.');
                var p = name.Length == 2 ? o.GetType().GetProperty(name[1]) : null;
                if (p == null)
                    Add(o, Build(c, root), c);
                else if (p.CanWrite)
                    p.SetValue(o, Build(c.Elements().Single(), root));
                else
                    foreach (var item in c.Elements())
                        Add(p.GetValue(o), Build(item, root), item);
            }
        }

        static void Add(object parent, object child, XElement x)
        {
            switch (parent)
            {
                case ResourceDictionary d: d[x.Attributes().Single(a => a.Name.LocalName == "Key").Value] = child; break;
                case Panel p: p.Children.Add((UIElement)child); break;
                case Popup p: p.Child = (UIElement)child; break;
                case UserControl u: u.Content = (UIElement)child; break;
                case ComboBox b: b.Items.Add(child); break;
                case Style s: s.Setters.Add((Setter)child); break;
            }
        }

        // Also applies a Style's setters, whose values are the text of the XAML.
        internal static void Set(object o, string name, object value)
        {
            var p = o.GetType().GetProperty(name);
            var t = p.PropertyType;
            var s = value as string;
            p.SetValue(o, s == null || t == typeof(string) || t == typeof(object) ? value
                : t == typeof(Type) ? TypeNamed(s)
                : t == typeof(Uri) ? new Uri(s, UriKind.RelativeOrAbsolute)
                : t == typeof(ImageSource) ? new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute))
                : Convert.ChangeType(s, t, CultureInfo.InvariantCulture));
        }
    }
}
