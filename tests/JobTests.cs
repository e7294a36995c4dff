/*
 * Plays the mines game end to end on the stub runtime: each test builds a fresh App, starts it as
 * the host does, then clicks, hovers and selects named page elements and checks popups, tiles, the
 * clock text and the click-sound count. Time moves only through DispatcherTimer.Advance, so clock
 * checks are exact second counts. The stub keeps the virtual clock, the running-timer list, the
 * dispatcher and Application.Current in static state, so one process shares them across tests;
 * each test checks only the clock text its own game shows. A tile is the n-th Button paired with
 * the n-th Polygon on LayoutRoot.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Xunit;

namespace mines.Tests
{
    // Each test starts the game as the plug-in does and plays it through the page's own elements.
    public class JobTests
    {
        readonly Page page;
        readonly Canvas root;

        /// <summary>
        /// The new App becomes Application.Current, and Start runs its Startup handlers on the
        /// dispatcher, after which RootVisual holds the Page.
        /// </summary>
        public JobTests()
        {
            var app = new App();
            app.Start();
            page = (Page)app.RootVisual;
            // LayoutRoot holds the tile buttons and their covers that Tiles pairs by order.
            root = Find<Canvas>("LayoutRoot");
        }

        /// <summary>
        /// FindName searches the page's tree depth first and gives null for an unknown name, which
        /// the cast passes on.
        /// </summary>
        T Find<T>(string name) => (T)page.FindName(name);
        bool IsOpen(string popup) => Find<Popup>(popup).IsOpen;
        string Clock => Find<TextBlock>("gtimer").Text;
        /// <summary>
        /// The stub MediaElement counts a Play only while it is not muted, so this counts sounds
        /// that would be heard.
        /// </summary>
        int Plays => Find<MediaElement>("mmove").Plays;
        /// <summary>
        /// Every running timer ticks once for each whole interval that ends within the span; for
        /// example, a one-second timer ticks three times in Wait(3).
        /// </summary>
        static void Wait(int seconds) => DispatcherTimer.Advance(TimeSpan.FromSeconds(seconds));
        static double At(UIElement e, DependencyProperty p) => (double)e.GetValue(p);
        /// <summary>
        /// Throws unless the brush is an ImageBrush holding a BitmapImage.
        /// </summary>
        static string Image(Brush b) => ((BitmapImage)((ImageBrush)b).ImageSource).UriSource.OriginalString;

        // The tiles on the board: a number button and the cover over it.
        (Button First, Polygon Second)[] Tiles() => root.Children.OfType<Button>().Zip(root.Children.OfType<Polygon>()).Where(t => t.First.Visibility == Visibility.Visible).ToArray();
        /// <summary>
        /// Throws if no tile shows "m". A mine count of 0 from StartGame's default is raised by the
        /// slider to its Minimum.
        /// </summary>
        Polygon Mine() => Tiles().First(t => (string)t.First.Content == "m").Second;

        // Neighbours are the tiles whose positions lie within 45 of each other, as the honeycomb is drawn.
        static bool Near(UIElement a, UIElement b) => a != b && Math.Pow(At(a, Canvas.LeftProperty) - At(b, Canvas.LeftProperty), 2) + Math.Pow(At(a, Canvas.TopProperty) - At(b, Canvas.TopProperty), 2) < 45 * 45;

        /// <summary>
        /// Sent as input, so nothing happens if the box is collapsed or inside a closed popup.
        /// SelectedIndex raises SelectionChanged only when the index really changes.
        /// </summary>
        void Select(string name, int index) { var box = Find<ComboBox>(name); box.Deliver(() => box.SelectedIndex = index); }

        /// <summary>
        /// Goes through the screens in order: start page, help, setup, start. Rows and columns are
        /// combo box indexes, not counts: indexes 2 and 12 give the 119-tile board, and 1 and 3
        /// give 48 tiles.
        /// </summary>
        void StartGame(int rows = 0, int cols = 0, double mines = 0)
        {
            Find<TextBlock>("Startgame").Click();
            Find<TextBlock>("gamestart").Click();
            Select("nrows", rows);
            Select("ncols", cols);
            var slider = Find<Slider>("setmines");
            slider.Deliver(() => slider.Value = mines);
            Find<TextBlock>("setpos").Click();
        }

        [Fact]
        public void Launch_ShowsStartScreenAnd119StyledTiles()
        {
            Assert.True(IsOpen("startpage"));
            // All 119 tile pairs exist from launch. A smaller board collapses the unused ones,
            // which is why Tiles keeps only visible buttons.
            Assert.Equal(119, root.Children.OfType<Polygon>().Count());
            Assert.Equal(119, root.Children.OfType<Button>().Count());
            Assert.All(root.Children.OfType<Button>(), b => Assert.Same(Application.Current.Resources["bstyle"], b.Style));
        }

        [Fact]
        public void Screens_StartHelpSetupThenPlayAgainOrHome()
        {
            Find<TextBlock>("Startgame").Click();
            Assert.True(IsOpen("ginst"));
            Find<TextBlock>("gamestart").Click();
            Assert.True(IsOpen("setposition"));
            // Before a game starts the clock does not run, even though two seconds pass on the
            // setup screen.
            Wait(2);
            Assert.Equal("00:00:00", Clock);
            Find<TextBlock>("setpos").Click();
            // Clicking a mine's cover ends the game, which brings up the replay and home choices
            // tested next.
            Mine().Click();
            Find<TextBlock>("gagain").Click();
            Assert.True(IsOpen("setposition"));
            Assert.False(IsOpen("gameover"));
            Find<TextBlock>("setpos").Click();
            Mine().Click();
            Find<TextBlock>("ghome").Click();
            Assert.True(IsOpen("startpage"));
        }

        [Fact]
        public void HelpMidGame_PausesTheClockAndContinueResumesIt()
        {
            StartGame();
            Find<Rectangle>("helpbtn").Click();
            Assert.True(IsOpen("ginst"));
            // Help pauses a running game: three seconds pass and the clock still shows zero.
            Wait(3);
            Assert.Equal("00:00:00", Clock);
            Find<TextBlock>("gamestart").Click();
            // From mid-game help, gamestart goes back to the running game instead of the setup
            // screen.
            Assert.False(IsOpen("setposition"));
            Wait(2);
            Assert.Equal("00:00:02", Clock);
            Mine().Click();
            // After a loss the clock stays stopped, so help followed by continue leaves it at two
            // seconds.
            Find<Rectangle>("helpbtn").Click();
            Find<TextBlock>("gamestart").Click();
            Wait(2);
            Assert.Equal("00:00:02", Clock);
        }

        [Fact]
        public void Setup_SizesTheMineRangeAndPreviewsTheBoardCentred()
        {
            Find<TextBlock>("Startgame").Click();
            Find<TextBlock>("gamestart").Click();
            Select("nrows", 2);
            // 218 is 32 + 6 × 31, the seventh column position of the full grid, so a narrower
            // preview is centred by shifting it six columns right.
            Assert.Equal(218, At(Tiles()[0].First, Canvas.LeftProperty));
            Select("ncols", 12);
            var slider = Find<Slider>("setmines");
            // A board of 7 rows of 17 gives a mine range of 17 to 59, and the slider starts at its
            // minimum.
            Assert.Equal((17, 59, 17), (slider.Minimum, slider.Maximum, slider.Value));
            var tiles = Tiles();
            Assert.Equal(119, tiles.Length);
            for (int n = 0; n < 119; n++)
            {
                // Tile n is in row n / 17 and column n % 17. Columns are 31 apart from Left 32,
                // rows are 40 apart from Top 80, and odd columns drop 20. For example, n = 18 is
                // at Left 63 and Top 140.
                Assert.Equal(32 + n % 17 * 31, At(tiles[n].First, Canvas.LeftProperty));
                Assert.Equal(80 + n / 17 * 40 + n % 17 % 2 * 20, At(tiles[n].Second, Canvas.TopProperty));
            }
        }

        [Fact]
        public void NewGame_PlacesTheChosenMinesAndCountsColouredNeighbours()
        {
            StartGame(2, 12, 30);
            var tiles = Tiles();
            var mines = tiles.Where(t => (string)t.First.Content == "m").Select(t => t.First).ToList();
            Assert.Equal(30, mines.Count);
            // A count of k neighbouring mines is drawn in colours[k - 1], from 1 in blue to 6 in
            // cyan.
            Color[] colours = { Colors.Blue, Colors.Green, Colors.Red, Colors.Purple, Colors.Brown, Colors.Cyan };
            foreach (var number in tiles.Select(t => t.First).Except(mines))
            {
                // Side neighbours are √(31² + 20²) ≈ 36.9 apart and those above and below are 40
                // apart. The next tiles out are at least 62 away, so Near finds at most six
                // neighbours.
                var count = mines.Count(m => Near(m, number));
                Assert.Equal(count == 0 ? "" : count.ToString(), number.Content);
                if (count > 0)
                    Assert.Equal(colours[count - 1], ((SolidColorBrush)number.Foreground).Color);
            }
            Assert.Equal("00:00:00", Clock);
        }

        [Fact]
        public void Opening_ClicksAndFloodsFromAnEmptyTile()
        {
            StartGame(2, 12);
            var numbered = Tiles().First(t => t.First.Content is "1" or "2" or "3");
            var plays = Plays;
            // Opening a numbered tile collapses its cover and plays one click.
            numbered.Second.Click();
            Assert.Equal(Visibility.Collapsed, numbered.Second.Visibility);
            Assert.Equal(plays + 1, Plays);
            Tiles().First(t => (string)t.First.Content == "" && t.Second.Visibility == Visibility.Visible).Second.Click();
            var tiles = Tiles();
            // Opening an empty tile floods outward, so every neighbour of each opened empty tile
            // is opened too, while mines stay covered.
            foreach (var empty in tiles.Where(t => (string)t.First.Content == "" && t.Second.Visibility == Visibility.Collapsed))
                Assert.All(tiles.Where(t => Near(t.First, empty.First)), t => Assert.Equal(Visibility.Collapsed, t.Second.Visibility));
            Assert.All(tiles.Where(t => (string)t.First.Content == "m"), t => Assert.Equal(Visibility.Visible, t.Second.Visibility));
        }

        [Fact]
        public void Loss_ShowsMinesStopsTheClockAndIgnoresLaterClicks()
        {
            StartGame();
            Mine().Click();
            Assert.Equal("Game Over", Find<TextBlock>("winmsg").Text);
            // After a loss every mine's cover shows m.png and every other cover is collapsed,
            // whether it was opened before or not.
            foreach (var t in Tiles())
                if ((string)t.First.Content == "m")
                    Assert.Equal("m.png", Image(t.Second.Fill));
                else
                    Assert.Equal(Visibility.Collapsed, t.Second.Visibility);
            Wait(2);
            Assert.Equal("00:00:00", Clock);
            var plays = Plays;
            // The mine's cover is still shown, so the click is delivered, but the ended game
            // ignores it and no sound plays.
            Mine().Click();
            Assert.Equal(plays, Plays);
        }

        [Fact]
        public void Win_OpeningEverySafeTileCongratulatesAndStopsTheClock()
        {
            StartGame();
            // Clicks go in board order. A cover already collapsed by a flood is skipped, because
            // Deliver ignores hidden elements.
            foreach (var t in Tiles().Where(t => (string)t.First.Content != "m"))
                t.Second.Click();
            Assert.Equal("Congratulations", Find<TextBlock>("winmsg").Text);
            Wait(2);
            Assert.Equal("00:00:00", Clock);
        }

        [Fact]
        public void Clock_TicksOnceASecond()
        {
            StartGame();
            Wait(3);
            Assert.Equal("00:00:03", Clock);
        }

        [Fact]
        public void NewGameButton_DealsAFreshBoardOfTheSameSizeAndCount()
        {
            StartGame(1, 3, 10);
            // Opening a tile and letting two seconds pass gives the reset something to undo:
            // covers are back, the count and size are kept, and the clock is at zero.
            Tiles()[0].Second.Click();
            Wait(2);
            Find<TextBlock>("resetg").Click();
            var tiles = Tiles();
            Assert.Equal(48, tiles.Length);
            Assert.Equal(10, tiles.Count(t => (string)t.First.Content == "m"));
            Assert.All(tiles, t => Assert.Equal(Visibility.Visible, t.Second.Visibility));
            Assert.Equal("00:00:00", Clock);
        }

        [Fact]
        public void Mute_TogglesTheSoundAndTheButtonImage()
        {
            var mute = Find<Rectangle>("mutebtn");
            // Muting also stops Plays from counting, since the stub counts only unmuted plays.
            mute.Click();
            Assert.True(Find<MediaElement>("mmove").IsMuted);
            Assert.Equal("mute.png", Image(mute.Fill));
            mute.Click();
            Assert.False(Find<MediaElement>("mmove").IsMuted);
            Assert.Equal("unmute.png", Image(mute.Fill));
        }

        [Fact]
        public void Hover_GrowsAndShrinksTextsAndImageButtons()
        {
            var text = Find<TextBlock>("resetg");
            var size = text.FontSize;
            text.Enter();
            // Hover adds 5 to a text button's font size and leaving restores it. Image buttons go
            // from 30 to 35 square and back.
            Assert.Equal(size + 5, text.FontSize);
            text.Leave();
            Assert.Equal(size, text.FontSize);
            var help = Find<Rectangle>("helpbtn");
            help.Enter();
            Assert.Equal((35, 35), (help.Width, help.Height));
            help.Leave();
            Assert.Equal((30, 30), (help.Width, help.Height));
        }

        [Fact]
        public void UnhandledException_IsHandledAndReportedToThePage()
        {
            var console = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            // The stub rethrows unless a handler sets Handled, so this line returning shows the
            // app's handler marked the exception handled.
            Deployment.Current.Dispatcher.Run(() => throw new InvalidOperationException("bad \"tile\""));
            Console.SetOut(console);
            // The handler reports through HtmlPage.Window.Eval, which the stub writes to the
            // console. Double quotes in the message come out as single quotes in the script.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight 2 Application bad 'tile'", written.ToString());
        }
    }
}
