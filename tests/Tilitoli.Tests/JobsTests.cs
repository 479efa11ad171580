using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tilitoli.Tests
{
	/* Each test opens Form1 as Program does and drives its own board1. Board's state and
	 * handlers are private or protected, so they are reached by reflection.
	 */
	public class JobsTests
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		static object Get(object o, string name) { return o.GetType().GetField(name, Any).GetValue(o); }
		static object Call(object o, string name, params object[] args) { return o.GetType().GetMethod(name, Any).Invoke(o, args); }
		static Board BoardOf(Form1 form) { return (Board)Get(form, "board1"); }
		static Field[,] Fields(Board board) { return (Field[,])Get(board, "fields"); }
		static bool Sliding(Board board) { return (bool)Get(board, "sliding"); }
		static bool IsDone(Board board) { return (bool)Call(board, "isDone"); }
		static void Menu(Form1 form, string item) { ((MenuItem)Get(form, item)).PerformClick(); }

		/* Runs the message loop until the slide's timer has finished */
		static void FinishSlide(Board board)
		{
			DateTime end = DateTime.Now.AddSeconds(5);
			while(Sliding(board) && DateTime.Now < end)
				Application.DoEvents();
			Assert.False(Sliding(board));
		}

		static void Click(Board board, int i, int j)
		{
			Field[,] fields = Fields(board);
			int w = board.Width / fields.GetLength(0), h = board.Height / fields.GetLength(1);
			Call(board, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, i * w + w / 2, j * h + h / 2, 0));
		}

		/* A key press as the message loop hands it on: first the preprocessing that may use it
		 * up as a dialog key, then the window procedure.
		 */
		static void Press(Board board, Keys key)
		{
			Message m = Message.Create(board.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)key, IntPtr.Zero);
			if(board.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
				Call(board, "WndProc", m);
		}

		/* Puts the board's own tiles into the solved order, the gap bottom right */
		static void Solve(Board board)
		{
			Field[,] fields = Fields(board);
			int xf = fields.GetLength(0);
			Field[] byValue = new Field[fields.Length];
			foreach(Field field in fields)
				byValue[field.Value] = field;
			for(int v = 0; v < byValue.Length; v++)
				fields[v % xf, v / xf] = byValue[v];
		}

		static string Layout(Board board)
		{
			string s = "";
			foreach(Field field in Fields(board))
				s += field.Value + " ";
			return s;
		}

		[Fact]
		public void Start_OpensTilitoliWithMenuAndAShuffled4x4MediumBoardWithSounds()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Assert.Equal("Tilitoli", form.Text);
				Assert.Equal("New", form.Menu.MenuItems[0].Text);
				Assert.Equal("Menu", form.Menu.MenuItems[1].Text);
				Assert.Equal(4, Fields(board).GetLength(0));
				Assert.Equal(4, Fields(board).GetLength(1));
				Assert.Equal(100, Get(board, "level"));
				Assert.True((bool)Get(board, "sounds"));
				// 51 shuffle moves are odd, so the gap can't be back bottom right.
				Assert.False(IsDone(board));
			}
		}

		[Fact]
		public void MouseClick_SlidesTheTileBesideTheGapIntoIt()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				int[] gap = (int[])Call(board, "getEmptyField");
				int i = gap[0] > 0 ? gap[0] - 1 : gap[0] + 1, j = gap[1];
				int value = Fields(board)[i, j].Value;

				Click(board, i, j);
				Assert.True(Sliding(board));
				FinishSlide(board);

				Assert.Equal(value, Fields(board)[gap[0], gap[1]].Value);
				Assert.Same(Get(board, "emptyField"), Fields(board)[i, j]);
			}
		}

		[Fact]
		public void ArrowKeys_SlideTheTileOnTheFarSideOfTheGap()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				form.Show();
				board.Focus();
				Solve(board);
				string solved = Layout(board);

				// The gap is bottom right: no tile lies below it or right of it.
				Press(board, Keys.Up);
				Press(board, Keys.Left);
				Assert.False(Sliding(board));
				Assert.Equal(solved, Layout(board));

				// Down takes tile 12 (value 11) from above the gap, Up puts it back.
				Press(board, Keys.Down);
				FinishSlide(board);
				Assert.Equal(11, Fields(board)[3, 3].Value);
				Press(board, Keys.Up);
				FinishSlide(board);
				Assert.Equal(solved, Layout(board));

				// Right takes tile 15 (value 14) from the left of the gap, Left puts it back.
				Press(board, Keys.Right);
				FinishSlide(board);
				Assert.Equal(14, Fields(board)[3, 3].Value);
				Press(board, Keys.Left);
				FinishSlide(board);
				Assert.Equal(solved, Layout(board));
			}
		}

		[Fact]
		public void Solve_TheSlideThatOrdersTheTilesEndsTheGame()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Solve(board);
				Assert.True(IsDone(board));
				Field[,] fields = Fields(board);
				Field last = fields[3, 3];
				fields[3, 3] = fields[2, 3];
				fields[2, 3] = last;
				// In order but with the gap one cell left of the corner: not solved.
				Assert.False(IsDone(board));

				Click(board, 3, 3);
				FinishSlide(board);
				Assert.True(IsDone(board));
			}
		}

		[Fact]
		public void New_ShufflesAFreshBoardOfTheSameSizeAndLevel()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Field[,] old = Fields(board);
				Menu(form, "newMenuItem");
				Assert.NotSame(old, Fields(board));
				Assert.Equal(4, Fields(board).GetLength(0));
				Assert.Equal(100, Get(board, "level"));
				Assert.False(IsDone(board));
			}
		}

		[Fact]
		public void Size_StartsAGameOfTheChosenSize()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Menu(form, "x6MenuItem");
				Assert.Equal(6, Fields(board).GetLength(0));
				Assert.Equal(6, Fields(board).GetLength(1));
			}
		}

		[Fact]
		public void Level_StartsAGameWithTheChosenShuffle()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Field[,] old = Fields(board);
				Menu(form, "hardMenuItem");
				Assert.Equal(500, Get(board, "level"));
				Assert.NotSame(old, Fields(board));
			}
		}

		[Fact]
		public void Sounds_SwitchesTheBoardsSoundsOffAndOn()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Menu(form, "soundsMenuItem");
				Assert.False((bool)Get(board, "sounds"));
				Menu(form, "soundsMenuItem");
				Assert.True((bool)Get(board, "sounds"));
			}
		}

		[Fact]
		public void MenuPopup_TicksSoundsSizeAndLevel()
		{
			using(Form1 form = new Form1())
			{
				MenuItem menu = (MenuItem)Get(form, "menu");
				Call(menu, "OnPopup", EventArgs.Empty);
				Assert.True(((MenuItem)Get(form, "soundsMenuItem")).Checked);
				Assert.True(((MenuItem)Get(form, "x4MenuItem")).Checked);
				Assert.True(((MenuItem)Get(form, "mediumMenuItem")).Checked);

				Menu(form, "soundsMenuItem");
				Menu(form, "x5MenuItem");
				Menu(form, "hardMenuItem");
				Call(menu, "OnPopup", EventArgs.Empty);
				Assert.False(((MenuItem)Get(form, "soundsMenuItem")).Checked);
				Assert.False(((MenuItem)Get(form, "x4MenuItem")).Checked);
				Assert.True(((MenuItem)Get(form, "x5MenuItem")).Checked);
				Assert.False(((MenuItem)Get(form, "mediumMenuItem")).Checked);
				Assert.True(((MenuItem)Get(form, "hardMenuItem")).Checked);
			}
		}

		[Fact]
		public void Resize_KeepsTheBoardSquareAndCentredInTheClientArea()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				// A new game at 240 px has 48 px fields, which have no image: random colours.
				Menu(form, "x5MenuItem");
				Assert.Null(Fields(board)[0, 0].Image ?? Fields(board)[1, 0].Image);

				form.ClientSize = new Size(400, 376);
				Assert.Equal(new Rectangle(12, 0, 376, 376), board.Bounds);
				Menu(form, "x4MenuItem");
				// 376 px over 4 columns gives 94 px fields, which take the button image.
				Assert.NotNull(Fields(board)[0, 0].Image ?? Fields(board)[1, 0].Image);

				// Shrinking in place exposes nothing, so the board must ask for its own repaint.
				form.Show();
				bool invalidated = false;
				board.Invalidated += delegate { invalidated = true; };
				form.ClientSize = new Size(376, 352);
				Assert.Equal(new Rectangle(12, 0, 352, 352), board.Bounds);
				Assert.True(invalidated);

				// An empty client area still leaves the board a size it can draw.
				form.ClientSize = new Size(300, 0);
				Assert.True(board.Width > 0);
			}
		}

		[Fact]
		public void Quit_ClosesTheWindow()
		{
			Form1 form = new Form1();
			Menu(form, "quitMenuItem");
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void Input_OnTheGapAwayFromItOrDuringASlide_ChangesNothing()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Solve(board);
				string solved = Layout(board);

				Click(board, 3, 3);
				Click(board, 0, 0);
				Assert.False(Sliding(board));
				Assert.Equal(solved, Layout(board));

				// During the slide the gap stands in two cells, (2,3) and (3,3). Neither a click
				// beside (3,3) nor New may act on that.
				Click(board, 2, 3);
				Assert.True(Sliding(board));
				Field[,] fields = Fields(board);
				Click(board, 3, 2);
				Menu(form, "newMenuItem");
				Assert.Same(fields, Fields(board));
				FinishSlide(board);
				Assert.Equal(14, Fields(board)[3, 3].Value);
				Assert.Equal(11, Fields(board)[3, 2].Value);
			}
		}

		[Fact]
		public void Shuffle_LeavesOneGapAndEveryTileOnce()
		{
			using(Form1 form = new Form1())
			{
				Board board = BoardOf(form);
				Menu(form, "x6MenuItem");
				Menu(form, "hardMenuItem");
				bool[] seen = new bool[36];
				int gaps = 0;
				foreach(Field field in Fields(board))
				{
					Assert.False(seen[field.Value]);
					seen[field.Value] = true;
					if(field == Get(board, "emptyField"))
						gaps++;
				}
				Assert.Equal(1, gaps);
			}
		}
	}
}
