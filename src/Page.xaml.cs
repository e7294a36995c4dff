/*
 * A minesweeper game on a hexagonal grid. The constructor builds a fixed pool of 7×17
 * button/polygon pairs: each button shows a cell's number or mine, and the hexagon drawn over it
 * is the clickable cover. The row and column pickers set the board size and the mine range, and
 * set_position centres and lays out the cells in use. newgame places the mines, counts neighbours,
 * labels the buttons and starts the clock. A click reveals a cover, flood-opens zero cells through
 * opensquare, and ends the game through callover or chkwin. All methods share field state,
 * including the loop counters i, j, k, l and cnt, and cflag blocks clicks once a game has ended.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace mines
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// i, j, k, l, cnt and flag are shared fields, not locals, so any method that loops with
        /// them overwrites the values held by its caller.
        /// </summary>
        int mflag, i, j, k, l, tr, nr, nc, nm, cr, cc,fflag;
        int cflag;
        
        int cnt, flag;
        ImageBrush img;
        DispatcherTimer clk;
        TimeSpan curtime;
        double btop, bleft;
        Button[] irect;
        Polygon[] rect;

        int[,] rval, ri;
        int[] rr, rc;
        Random rnd;
        Point[] ipoint;
        public Page()
        {
            InitializeComponent();
            mflag = 0;
            cflag = 0;
            rnd = new Random();
            curtime = new TimeSpan(0, 0, 0);
            clk = new DispatcherTimer();

            clk.Interval = TimeSpan.FromSeconds(1);
            clk.Tick += new EventHandler(clk_Tick);
            // The pool covers the largest board, 7 rows by 17 columns. Smaller boards use only its
            // first nr*nc entries.
            tr = 7 * 17;
            rect = new Polygon[tr];
            irect = new Button[tr];
            rval = new int[7, 17];
            rr = new int[tr];
            rc = new int[tr];
            ri = new int[7, 17];
            img = new ImageBrush();
            // One brush is shared by every cover until a game ends, when callover assigns a new
            // mine brush.
            img.ImageSource = new BitmapImage(new Uri("u.png", UriKind.RelativeOrAbsolute));
            // Hexagon outline inside a 40×40 box, traced from the top-left corner, with the last
            // point repeating the first to close the shape.
            ipoint = new Point[7];
            ipoint[0].X = 9; ipoint[0].Y = 0;
            ipoint[1].X = 0; ipoint[1].Y = 20;
            ipoint[2].X = 9; ipoint[2].Y = 40;
            ipoint[3].X = 31; ipoint[3].Y = 40;
            ipoint[4].X = 40; ipoint[4].Y = 20;
            ipoint[5].X = 31; ipoint[5].Y = 0;
            ipoint[6].X = 9; ipoint[6].Y = 0;
            for (i = 0; i < tr; i++)
            {
                irect[i] = new Button();
                irect[i].Style = (Style)Application.Current.Resources["bstyle"];
                irect[i].FontSize = 13;
                irect[i].Foreground = new SolidColorBrush(Colors.Black);
                rect[i] = new Polygon();
                rect[i].Fill = img;
                rect[i].Height = 40;
                rect[i].Width = 40;
                rect[i].Points.Add(ipoint[0]);
                rect[i].Points.Add(ipoint[1]);
                rect[i].Points.Add(ipoint[2]);
                rect[i].Points.Add(ipoint[3]);
                rect[i].Points.Add(ipoint[4]);
                rect[i].Points.Add(ipoint[5]);
                rect[i].Points.Add(ipoint[6]);
                rect[i].MouseLeftButtonDown += new MouseButtonEventHandler(Page_MouseLeftButtonDown);
                // The button is added before the polygon, so the polygon draws on top and hides
                // the number until it is collapsed.
                LayoutRoot.Children.Add(irect[i]);
                LayoutRoot.Children.Add(rect[i]);
                // The pool index is stored as the name so the click handler can map a polygon back
                // to its cell.
                rect[i].Name = i.ToString();
                rect[i].Cursor = Cursors.Hand;
            }
            nrows.SelectionChanged += new SelectionChangedEventHandler(nrows_SelectionChanged);
            ncols.SelectionChanged += new SelectionChangedEventHandler(ncols_SelectionChanged);

            // Defaults of a 5×5 board with 3 mines apply until the pickers change. Three is 15% of
            // 25 cells, truncated.
            nr = 5; nc = 5;
            nm = 3;
            startpage.IsOpen = true;
        }
        void set_position()
        {
            btop =  80;
            bleft = 32;
            // Offsets centre the used cells inside the 7×17 area. For a 5×5 board, top = 80 +
            // 2/2·40 = 120 and left = 32 + 12/2·31 = 218.
            btop += (7 - nr) / 2.0 * 40;
            bleft += (17 - nc) / 2.0 * 31;
            intialise_mines();
        }
        void newgame()
	    {
		    cflag=0;
		    set_position ();			
		    for (i=0;i<nr;i++) 
		    {
			    for (j=0;j<nc;j++)
				    rval[i,j]=0;
		    }
		    // Each mine retries random cells until it finds one that is still 0, so the loop ends
		    // only while nm is below nr*nc.
		    for (i=0;i<nm;i++)
		    {
			    flag=0;
			    while (flag==0)
			    {
				    cr=rnd.Next (0,nr);
				    cc=rnd.Next (0,nc);
				    if (rval[cr,cc]==0)
				    {
					    // 7 marks a mine. A hexagonal cell has at most six neighbours, so a count
					    // can never reach 7.
					    rval [cr,cc]=7;
					    flag=1;
				    }
		    }
	    }
	    for (i=0;i<nr;i++)
	    {
		    for (j=0;j<nc;j++)
		    {
			    if (rval [i,j]!=7)
			    {			
				    for (k=i-1;k<i+2;k++) 
				    {
					    for (l=j-1;l<j+2;l++)
					    {
						    if (k>-1 && k<nr && l>-1 && l<nc)
						    {
							    if (rval [k,l]==7)
							    {
								    // Odd columns sit half a cell lower, so the six neighbours
								    // differ by column parity. For odd column j they are (i-1,j),
								    // (i+1,j), (i,j±1) and (i+1,j±1). For even j they are (i-1,j),
								    // (i+1,j), (i,j±1) and (i-1,j±1).
								    if (j % 2==1) 
								    {
									    if (k>i-1)
										    rval [i,j]++;
									    else
										    if (l==j)
											    rval[i,j]++;	
								    }
								    else
								    {
									    if (k<i+1)
										    rval [i,j]++;
									    else
										    if (l==j)
											    rval[i,j]++;	
								    }
							    }
						    }
					    }
				    }
			    }
		    }
	    }
	    cnt=0;	
	    for (i=0;i<nr;i++)
	    {
		    for (j=0;j<nc;j++)
		    {
			    // Cells map to pool index cnt = i*nc + j. rr and rc give the reverse lookup, and
			    // ri the forward one.
			    rr [cnt]=i;
				rc [cnt]=j;
				ri [i,j]=cnt;
				if (rval[i,j]==0)
					irect[cnt].Content="";
				if (rval [i,j]==1)
				{
					irect[cnt].Content="1";
					irect [cnt].Foreground =new SolidColorBrush(Colors.Blue);				
				}
				if (rval [i,j]==2)
				{
					irect[cnt].Content="2";
					irect [cnt].Foreground =new SolidColorBrush(Colors.Green);		
				}
				if (rval [i,j]==3)
				{
					irect[cnt].Content="3";
					irect [cnt].Foreground =new SolidColorBrush(Colors.Red);				
				}
				if (rval [i,j]==4)
				{
					irect[cnt].Content="4";
					irect [cnt].Foreground =new SolidColorBrush(Colors.Purple);				
				}
				if (rval [i,j]==5)
				{
					irect[cnt].Content="5";
					irect [cnt].Foreground =new SolidColorBrush(Colors.Brown);				
				}
				if (rval [i,j]==6)
				{
					irect[cnt].Content="6";
					irect [cnt].Foreground =new SolidColorBrush(Colors.Cyan);				
				}
				if (rval[i,j]==7)
				{
					irect[cnt].Content="m";
					irect [cnt].Foreground =new SolidColorBrush(Colors.Yellow);
				}
				cnt++;
			}
        }
        curtime = new TimeSpan(0, 0, 0);
        gtimer.Text = String.Format("{0:00}:{1:00}:{2:00}", curtime.Hours, curtime.Minutes, curtime.Seconds);
        clk.Start();
	}
	    void callover()
	    {
            // A new brush with the mine image replaces the cover image only on mine cells. Every
            // other cover collapses, exposing all the numbers.
            img = new ImageBrush();
            img.ImageSource = new BitmapImage(new Uri("m.png", UriKind.RelativeOrAbsolute));
		    cnt=0;
		    for (i=0;i<nr;i++)
		    {
			    for (j=0;j<nc;j++)
			    {
				    if (rval[i,j]==7)
					    rect[cnt].Fill = img ;
				    else
					    rect[cnt].Visibility=System.Windows.Visibility.Collapsed ;
				    cnt++;
			    }
		    }
		    // Setting cflag to 1 makes the click handler ignore further clicks on covers.
		    cflag=1;
            clk.Stop();
            winmsg.Text = "Game Over";
            gameover.IsOpen = true;
	    }
	    /// <summary>
	    /// The game is won when every cover still visible hides a mine. The scan stops at the first
	    /// visible cover over a safe cell.
	    /// </summary>
	    void chkwin()
	    {
		    cnt=0;
		    flag=0;
		    for (i=0;i<nr;i++) 
		    {
			    for (j=0;j<nc;j++)
			    {
				    if (rect [cnt].Visibility==System.Windows.Visibility.Visible)
				    {
					
					    if (rval [i,j]!=7)
					    {
						    flag=1;
						    break;
					    }
				    }
				    cnt++;
			    }
			    if (flag==1)
				    break;
		    }
		    if (flag==0)
		    {
			    cflag=1;
                clk.Stop();
                winmsg.Text = "Congratulations";
                gameover.IsOpen = true;
		    }
	    }
	    void opensquare(int i1,int j1)
	    {
		
		    // Setting the cell to -1 marks it as opened. The recursion only follows cells equal to
		    // 0, so a cell is never expanded twice.
		    rval [i1,j1]=-1;
		    rect[ri[i1,j1]].Visibility=System.Windows.Visibility.Collapsed;
		    for (int d=i1-1;d<i1+2;d++)
		    {
			    for (int e=j1-1;e<j1+2;e++)
			    {
				    if (d>-1 && d<nr && e>-1 && e<nc)
				    {
					    // The same parity rule as in newgame picks the six hexagonal neighbours.
					    // Each one is uncovered, and only zero neighbours recurse, so the opening
					    // stops at a ring of numbered cells.
					    if (j1 % 2==1) 
					    {
						    if (d>i1-1)
						    {
							    rect[ri[d,e]].Visibility=System.Windows.Visibility.Collapsed;
							    if (rval [d,e]==0)
								    opensquare (d,e);
						    }
						    else
							    if (e==j1)
							    {
								    rect[ri[d,e]].Visibility=System.Windows.Visibility.Collapsed;
								    if (rval [d,e]==0)
									    opensquare (d,e);
							    }
					    }
					    else
					    {
						    if (d<i1+1)
						    {
							    rect[ri[d,e]].Visibility=System.Windows.Visibility.Collapsed;
							    if (rval[d,e]==0)
								    opensquare(d,e);
						    }
						    else
							    if (e==j1)
							    {
								    rect[ri[d,e]].Visibility=System.Windows.Visibility.Collapsed;
								    if (rval[d,e]==0)
									    opensquare (d,e);
							    }
					    }
				    }
			    }
		    }
	    }

        private void Page_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cflag == 0)
            {
                playsound();
                // Example: on a 5-column board, polygon "7" maps to row rr[7]=1 and column
                // rc[7]=2.
                k = Convert.ToInt32((sender as Polygon).Name);
                cr = rr[k];
                cc = rc[k];
                if (rval[cr, cc] == 7)
                    callover();
                else
                {
                    // The single collapse shows a numbered cell. opensquare runs only for zero
                    // cells, and chkwin runs after any safe reveal.
                    rect[k].Visibility = System.Windows.Visibility.Collapsed;
                    if (rval[cr, cc] == 0)
                        opensquare(cr, cc);

                    chkwin();
                }
            }
        }

        private void intialise_mines()
        {
            // A fresh cover brush is needed because callover gave mine covers a different fill in
            // the previous game.
            img = new ImageBrush();
            img.ImageSource = new BitmapImage(new Uri("u.png", UriKind.RelativeOrAbsolute));
             cnt=0;
		    for (i=0;i<tr;i++) 
		    {
			    // The whole pool is hidden first, so cells left over from a larger earlier board
			    // disappear.
			    irect[i].Visibility=System.Windows.Visibility.Collapsed;
			    rect[i].Visibility=System.Windows.Visibility.Collapsed;
		    }
		    for (i=0;i<nr;i++)
		    {
			    for (j=0;j<nc;j++)
			    {
				    irect[cnt].Visibility=System.Windows.Visibility.Visible;
				    rect[cnt].Visibility=System.Windows.Visibility.Visible;		
				    rect[cnt].Fill =img;
				    // Columns are 31 px apart, not 40, because the hexagon's top edge spans x = 9
				    // to 31, so neighbouring hexagons interlock.
				    irect[cnt].SetValue(Canvas.LeftProperty,j*31+bleft);
				    rect[cnt].SetValue(Canvas.LeftProperty,j*31+bleft);
				    // Odd columns drop 20 px, half a cell height, which gives the staggered layout
				    // the neighbour rules in newgame and opensquare assume.
				    if (j % 2==1)
				    {
					    irect[cnt].SetValue(Canvas.TopProperty, i*40+btop+20);
					    rect[cnt].SetValue (Canvas.TopProperty,i*40+btop+20);
				    }
				    else
				    {
					    irect[cnt].SetValue(Canvas.TopProperty,i*40+btop);
					    rect[cnt].SetValue (Canvas.TopProperty,i*40+btop);
				    }				
				    cnt++;
			    }
		    }
	
	    }

        private void clk_Tick(object sender, EventArgs e)
        {
            // Each one-second tick adds a second and redraws the time as hh:mm:ss.
            curtime = curtime.Add(new TimeSpan(0, 0, 1));
            gtimer.Text = String.Format("{0:00}:{1:00}:{2:00}", curtime.Hours, curtime.Minutes, curtime.Seconds);
        
        }

        private void ncols_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Column choices start at 5. The mine range is 15% to 50% of the cells, truncated: 5×5
            // gives 3 to 12. The value resets to the minimum, and the board is laid out again at
            // once.
            nc = ncols.SelectedIndex + 5;
            setmines.Minimum = (int)(nr * nc * 0.15);
            setmines.Maximum = (int)(nr * nc * 0.50);
            setmines.Value = setmines.Minimum;
            set_position();
        }

        private void nrows_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule as for columns, applied to the row count.
            nr = nrows.SelectedIndex + 5;
            setmines.Minimum = (int)(nr * nc * 0.15);
            setmines.Maximum = (int)(nr * nc * 0.50);
            setmines.Value = setmines.Minimum;
            set_position();
        }

        private void playsound()
        {
            // Rewinding to zero makes every click replay the sound from its start, even while it
            // is still playing.
            mmove.Position=TimeSpan.FromTicks(0);
            mmove.Play();
        }

        private void gagain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize -=5;
            gameover.IsOpen = false;
            // Play again goes back to the board setup, where a new size and mine count can be
            // chosen.
            setposition.IsOpen = true;
           
        }

        private void ghome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize -= 5;
            gameover.IsOpen = false;
            startpage.IsOpen = true;
        }

        private void ghome_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize += 5;
        }

        private void ghome_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize -= 5;
        }

        private void greset_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Height += 5;
            (sender as Rectangle).Width += 5;

        }

        private void greset_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Height -= 5;
            (sender as Rectangle).Width -= 5;
        }

        private void helpbtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            // The clock pauses while the instructions are open. gamestart restarts it when they
            // close, unless the game has ended.
            ginst.IsOpen = true;
            clk.Stop();
        }

        private void mutebtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            // mflag tracks the mute state. Each click swaps the icon and sets IsMuted on the sound
            // player.
            if (mflag == 0)
            {
                mflag = 1;
                img = new ImageBrush();
                img.ImageSource = new BitmapImage(new Uri("mute.png", UriKind.RelativeOrAbsolute));
                mutebtn.Fill = img;
                mmove.IsMuted = true;
            }
            else
            {
                mflag = 0;
                img = new ImageBrush();
                img.ImageSource = new BitmapImage(new Uri("unmute.png", UriKind.RelativeOrAbsolute));
                mutebtn.Fill = img;
                mmove.IsMuted = false;

            }
        }

        private void gamestart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize -= 5;
            
            ginst.IsOpen = false;
            // Closing help resumes the clock unless the game has ended. On the first visit from the
            // start page there is no game yet, so the clock stays stopped and the setup screen opens.
            if (cflag == 0)
                clk.Start();
            if (fflag == 0)
            {
                clk.Stop();
                fflag = 1;
                setposition.IsOpen = true;
            }
        }

        private void Startgame_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize -= 5;
            startpage.IsOpen = false;
            // Clearing fflag makes the next close of the instructions open the setup screen
            // instead of resuming a game.
            fflag = 0;
            ginst.IsOpen = true;
        }

        private void resetg_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize += 5;
        }

        private void resetg_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize -= 5;
        }

        private void resetg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a new layout with the current size and mine count, without opening the setup
            // screen.
            newgame();
        }

        private void setpos_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize -= 5;
            setposition.IsOpen = false;
            // The slider value is truncated to a whole mine count before newgame places the mines.
            nm =(int) setmines.Value;
            newgame();
        }
    }

   }
