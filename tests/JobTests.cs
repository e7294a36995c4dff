using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Xunit;

namespace mines.Tests
{
    // Each test starts the game as the plug-in does and plays it through the page's own elements.
    public class JobTests
    {
        readonly Page page;
        readonly Canvas root;

        public JobTests()
        {
            var app = new App();
            app.Start();
            page = (Page)app.RootVisual;
            root = Find<Canvas>("LayoutRoot");
        }

        T Find<T>(string name) => (T)page.FindName(name);

        [Fact]
        public void Launch_ShowsStartScreenAnd119StyledTiles()
        {
            Assert.True(Find<Popup>("startpage").IsOpen);
            Assert.Equal(119, root.Children.OfType<Polygon>().Count());
            Assert.Equal(119, root.Children.OfType<Button>().Count());
            Assert.All(root.Children.OfType<Button>(), b => Assert.Same(Application.Current.Resources["bstyle"], b.Style));
        }
    }
}
