using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Tilitoli
{
	#region Board

	/* -------------------
	 * BOARD CLASS
	 * -------------------
	 */

	public class Board : System.Windows.Forms.UserControl
	{
		// -- PRIVATE MEMBERS --
		private enum Directions { North, South, East, West }

		// -
		private static Random rnd = new Random();
		/// <summary>
		/// Stays null until the very end of a constructor. OnResize checks it, so a resize raised
		/// while the control is still being built does not touch the fields or the back buffer.
		/// </summary>
		private Board instance;

		// -
		private Bitmap m_backBufferBitmap;
		/// <summary>
		/// Everything is drawn into this bitmap first and OnPaint only copies it, so a paint never
		/// shows a half-drawn frame. It stays null until the first real resize.
		/// </summary>
		private Graphics m_backBuffer;
		
		// -
		private int xf;
		private int yf;
		private int fieldWidth;
		private int fieldHeight;
		/// <summary>
		/// Indexed [column, row]. During a slide the tile's old cell already holds emptyField, so
		/// emptyField sits in two cells until the last timer tick writes the tile into its new
		/// cell.
		/// </summary>
		private Field[,] fields;
		private Field emptyField;

		// -
		private int level;
		private bool sounds;

		// -
		private Field shiftedField;
		/// <summary>
		/// A direction names the way the moving tile travels, not the way the gap travels. garble
		/// uses the same meaning.
		/// </summary>
		private Directions direction;
		private int oldi;
		private int oldj;
		private int newi;
		private int newj;
		private int c;
		private System.Windows.Forms.Timer t;
		/// <summary>
		/// True from slideField until the last timer tick. Input and newGame are ignored meanwhile,
		/// because the grid then has two empty cells and the move target is pending in newi/newj.
		/// </summary>
		private bool sliding;
		private int offset;

		// -
		private System.ComponentModel.IContainer components;

		// -- CONSTRUCTORS --
		/* Default constructor (xf=4,yf=4,level=100) */
		public Board()
		{
			InitializeComponent();
			this.xf = 4;
			this.yf = 4;
			this.level = 100;
			this.fieldWidth = 60;
			this.fieldHeight = 60;
			this.initFields();

			this.instance = this;
		}

		/** Constructor
		  * @param xf number of fields in each row
		  * @param yf number of fields in each column
		  * @param level garble steps when creating a new map
		  */
		public Board(bool sounds, int xf, int yf, int level)
		{
			InitializeComponent();
			this.xf = xf;
			this.yf = yf;
			this.level = level;
			this.sounds = sounds;
			this.fieldWidth = 60;
			this.fieldHeight = 60;
			this.initFields();

			this.instance = this;
		}

		/* ------------------
		 * EVENT HANDLERS
		 * ------------------
		 */

		/* OnResize handler
		 * Workaround for Mono implementation's bug: the overridden OnResize in
		 * UserControl calls OnResize when the Board object is created, but
		 * the screen-size specific members (like fieldWidth, fieldHeight) both
		 * are NULL or 0 or whatever (so unsuitable for our needs).
		 * We need that workaround because Mono seems to ignore the InitializeComponent()'s
		 * AutoScaleMode/AutoScale property set.
		 */
		protected override void OnResize(EventArgs e)
		{
			if(this.instance == null)
			{
				base.OnResize(e);
				return;
			}

			this.initNewSize();
			this.redraw();
			this.Invalidate();
			base.OnResize(e);
		}

		/* OnPaint handler */
		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.m_backBuffer != null)
				e.Graphics.DrawImage(this.m_backBufferBitmap, 0,0);
			else
				base.OnPaint(e);
		}

		/* OnMouseDown evene handler */
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			// if we are sliding a field, nothing to do (yet)
			if(this.sliding == true)
				return;
			
			// calc indexes of the clicked field
			int i = e.X / this.fieldWidth;
			int j = e.Y / this.fieldHeight;

			// if the clicked field is outside the board or an empty field, nothing to do
			if(i < 0 || i >= xf || j < 0 || j >= yf ||
			   this.fields[i, j].Equals(this.emptyField))
				return;

			// right
			if(i < xf -1 && this.fields[i+1, j].Equals(this.emptyField) == true)
			{
				// The tile is copied before its cell is overwritten with emptyField. The timer
				// animates this copy and finally stores it at newi/newj.
				Field field = new Field(this.fields[i, j]);
				this.oldi = i;  this.oldj = j;
				this.newi = i+1; this.newj = j;
				this.fields[i, j] = this.emptyField;
				this.slideField(field, Directions.East);
				return;
			}
			// left
			else if(i > 0 && this.fields[i-1, j].Equals(this.emptyField) == true)
			{
				Field field = new Field(this.fields[i, j]);
				this.oldi = i;  this.oldj = j;
				this.newi = i-1; this.newj = j;
				this.fields[i, j] = this.emptyField;
				this.slideField(field, Directions.West);
				return;
			}
			// down
			else if(j < yf -1 && this.fields[i, j+1].Equals(this.emptyField) == true)
			{
				Field field = new Field(this.fields[i, j]);
				this.oldi = i;  this.oldj = j;
				this.newi = i; this.newj = j+1;
				this.fields[i, j] = this.emptyField;
				this.slideField(field, Directions.South);
				return;
			}
			// up
			else if(j > 0 && this.fields[i, j-1].Equals(this.emptyField) == true)
			{
				Field field = new Field(this.fields[i, j]);
				this.oldi = i;  this.oldj = j;
				this.newi = i; this.newj = j-1;
				this.fields[i, j] = this.emptyField;
				this.slideField(field, Directions.North);
				return;
			}
		}

		/* Arrow keys are dialog keys (focus moves) unless declared input keys here,
		 * and only then do they reach OnKeyDown.
		 */
		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
		}

		/* OnKeyDown event handler */
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown (e);

			if(this.sliding == true)
				return;

			// Each key names the direction the tile moves, so it takes the neighbour on the
			// opposite side of the gap. For example, Up slides the tile below the gap upwards. A
			// cell is always found here, because outside a slide emptyField is in the grid exactly
			// once.
			int[] empty = this.getEmptyField();
			int i = empty[0];
			int j = empty[1];

			// up
			if(e.KeyCode == Keys.Up || e.KeyCode == Keys.NumPad8)
			{
				if(j+1 < yf)
				{
					Field field = new Field(this.fields[i, j+1]);
					this.oldi = i;  this.oldj = j+1;
					this.newi = i; this.newj = j;
					this.fields[i, j+1] = this.emptyField;
					this.slideField(field, Directions.North);
					return;
				}
			}

			// down
			if(e.KeyCode == Keys.Down || e.KeyCode == Keys.NumPad2)
			{
				if(j-1 >= 0)
				{
					Field field = new Field(this.fields[i, j-1]);
					this.oldi = i;  this.oldj = j-1;
					this.newi = i; this.newj = j;
					this.fields[i, j-1] = this.emptyField;
					this.slideField(field, Directions.South);
					return;
				}
			}

			// right
			if(e.KeyCode == Keys.Right || e.KeyCode == Keys.NumPad6)
			{
				if(i-1 >= 0)
				{
					Field field = new Field(this.fields[i-1, j]);
					this.oldi = i-1;  this.oldj = j;
					this.newi = i; this.newj = j;
					this.fields[i-1, j] = this.emptyField;
					this.slideField(field, Directions.East);
					return;
				}
			}

			// left
			if(e.KeyCode == Keys.Left || e.KeyCode == Keys.NumPad4)
			{
				if(i+1 < xf)
				{
					Field field = new Field(this.fields[i+1, j]);
					this.oldi = i+1;  this.oldj = j;
					this.newi = i; this.newj = j;
					this.fields[i+1, j] = this.emptyField;
					this.slideField(field, Directions.West);
					return;
				}
			}
		}
	
		/* -------------------
		 * INITIALIZATION
		 * -------------------
		 */

		/* Initializes new screen size */
		private void initNewSize()
		{
			// if we have a back buffer, release it
			if(this.m_backBufferBitmap != null)
			{
				// The old bitmap and Graphics are disposed before new ones of the new size replace
				// them.
				this.m_backBufferBitmap.Dispose();
				this.m_backBufferBitmap = null;
				this.m_backBuffer.Dispose();
				this.m_backBuffer = null;
			}

			// create new back buffer
			this.m_backBufferBitmap = new Bitmap(this.Width, this.Height);
			this.m_backBuffer = Graphics.FromImage( this.m_backBufferBitmap );

			// init new fields

			/* Mono Bug: Mono seems to ignore the InitializeComponents AutoScale!
			 * ... so we will do it here
			 */

			this.fieldWidth = this.Width / this.xf;
			this.fieldHeight = this.Height / this.yf;

			Image bg = null;

			// A tile image exists only for square fields of exactly 47, 60, 94 or 120 px. At any
			// other size bg stays null and the tiles keep their random colours. For example, 240
			// px with 5 columns gives 48, so no image.
			if(this.fieldWidth == 47 && this.fieldWidth == this.fieldHeight)
				bg = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Tilitoli.button47.png"));
			if(this.fieldWidth == 60 && this.fieldWidth == this.fieldHeight)
				bg = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Tilitoli.button60.png"));
			if(this.fieldWidth == 94 && this.fieldWidth == this.fieldHeight)
				bg = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Tilitoli.button94.png"));
			if(this.fieldWidth == 120 && this.fieldWidth == this.fieldHeight)
				bg = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Tilitoli.button120.png"));

			for(int i=0; i<xf; i++)
			{
				for(int j=0; j<yf; j++)
				{
					this.fields[i,j].Width = this.fieldWidth;
					this.fields[i,j].Height = this.fieldHeight;
					// One Image instance is shared by every tile. emptyField is skipped so the gap
					// stays transparent.
					if(bg != null && this.fields[i,j].Equals(this.emptyField) == false)
					{
						this.fields[i,j].BackColor = Color.Transparent;
						this.fields[i,j].Image = bg;
					}
				}
			}
		}

		/* Initializes new internal fields array */
		private void initFields()
		{
			// create new fields array
			if(this.fields != null)
				this.fields = null;

			this.emptyField = new Field();
			// The gap takes the last value, and the tile built for the bottom-right cell is
			// replaced by it below. The solved order, read row by row, is then 0 to xf*yf-1 with
			// the gap last. On 4×4 the tiles are 0–14 and the gap is 15.
			this.emptyField.Value = this.xf*this.yf - 1;
			this.emptyField.Text = "";
			this.emptyField.Width = this.fieldWidth;
			this.emptyField.Height = this.fieldHeight;
			this.emptyField.BackColor = Color.Transparent;

			this.fields = new Field[this.xf, this.yf];

			// init new fields
			int actNum = 0;

			// Rows are outer and columns inner, so values run row by row, the same order isDone
			// checks. Text shows Value+1.
			for(int j=0; j<yf; j++)
			{
				for(int i=0; i<xf; i++)
				{
					Field field = new Field();
					field.Value = actNum;
					field.Text = (actNum + 1).ToString();
					field.Width = this.fieldWidth;
					field.Height = this.fieldHeight;
					field.BackColor = Color.FromArgb(rnd.Next(20,250), rnd.Next(20,250), rnd.Next(20,250));
					this.fields[i, j] = field;
					actNum++;
				}
			}

			// set last field as empty field
			this.fields[this.xf -1, this.yf -1] = this.emptyField;

			// garble fields
			this.garble(this.xf-1, this.yf-1, this.level, Directions.West);
		}

		/* Garbles the fields
		 * @param i column index of the empty field
		 * @param j row index of the empty field
		 * @param level number of steps
		 * @param prevDir direction of previous shifting; used only for the
		 *        recursion -- in other cases use Directions.West!
		 */
		private void garble(int i, int j, int level, Directions prevDir)
		{
			// get valid dirs
			ArrayList validDirs = new ArrayList();
				// The gap only makes legal moves from the solved layout, so every shuffled board
				// can be solved. On an edge only the directions that move the gap away from that
				// edge are offered. A corner gets two and an inner cell all four.
				if(i == 0) validDirs.Add(Directions.West);
				if(i == xf-1) validDirs.Add(Directions.East);
				if(j == 0) validDirs.Add(Directions.North);
				if(j == yf-1) validDirs.Add(Directions.South);
			if(i != 0 && i != xf-1 && j != 0 && j != yf-1)
			{
				validDirs.Add(Directions.West);
				validDirs.Add(Directions.East);
				validDirs.Add(Directions.North);
				validDirs.Add(Directions.South);
			}

			// get a random dir;
			Directions dir;

			// A single choice is taken even if it undoes the last move. The loop below would
			// otherwise never end.
			if(validDirs.Count == 1)
				dir = (Directions) validDirs[0];
			else
			{
				// With several choices, a draw equal to prevDir (the undo of the last move) is
				// repeated. At least one other choice exists, so the loop ends. The first call
				// passes West, which a bottom-right gap never offers, so nothing is excluded
				// there.
				do
				{
					dir = (Directions) validDirs[rnd.Next() % validDirs.Count];
				}
				while(dir == prevDir);
			}

			// shift empty field
			Field field;
			int newi = i, newj = j;

			switch(dir)
			{
				// North slides the tile below the gap up, so the gap moves to j+1. prevDir is set
				// to the opposite so the next step cannot reverse this one.
				case Directions.North:
					field = new Field( this.fields[i, j+1] );
					newi = i; newj = j+1;
					this.fields[i, j+1] = this.emptyField;
					this.fields[i, j] = field;
					prevDir = Directions.South;
				break;
				case Directions.South:
					field = new Field( this.fields[i, j-1] );
					newi = i; newj = j-1;
					this.fields[i, j-1] = this.emptyField;
					this.fields[i, j] = field;
					prevDir = Directions.North;
				break;
				case Directions.East:
					field = new Field( this.fields[i-1, j] );
					newi = i-1; newj = j;
					this.fields[i-1, j] = this.emptyField;
					this.fields[i, j] = field;
					prevDir = Directions.West;
				break;
				case Directions.West:
					field = new Field( this.fields[i+1, j] );
					newi = i+1; newj = j;
					this.fields[i+1, j] = this.emptyField;
					this.fields[i, j] = field;
					prevDir = Directions.East;
				break;
			}

			level--;

			// Each call uses up two from level: it is decremented here and again in the argument.
			// Level 100 gives calls at 100, 98, ..., 0, which is 51 moves. Level 50 gives 26 and
			// level 500 gives 251. The recursion depth equals the move count.
			if(level >= 0)
				this.garble(newi, newj, level-1, prevDir);
		}
		
		/* -------------------
		 * CHECKING METHODS
		 * -------------------
		 */

		/* Checks if the game ended
		 * @return true if the game ended, otherwise false
		 */
		private bool isDone()
		{
			// init
			int num = -1;

			// search
			for(int j=0; j<yf; j++)
			{
				for(int i=0; i<xf; i++)
				{
					// num starts at -1, so the first cell must hold 0 and each next cell exactly
					// one more. The gap is included and carries the largest value, so it must be
					// at the bottom right.
					if(this.fields[i,j].Value -1 != num)
						return false;

					num = this.fields[i,j].Value;
				}
			}

			return true;
		}

		/* Returns the indexes of the empty field
		 * @return ints[0] is the x index, ints[1] or the y index
		 */
		private int[] getEmptyField()
		{
			// init
			int[] ind = new int[2];

			// search
			for(int i=0; i<xf; i++)
			{
				for(int j=0; j<yf; j++)
				{
					if(this.fields[i, j].Equals(this.emptyField))
					{
						ind[0] = i;
						ind[1] = j;
						return ind;
					}
				}
			}

			// Not reached outside a slide, since emptyField is always in the grid then.
			return null;
		}

		/* -------------------
		 * DRAWING METHODS
		 * -------------------
		 */

		/* Simple redraw */
		private void redraw()
		{
			// Draws only into the back buffer. Callers must Invalidate for the result to show.
			this.m_backBuffer.Clear(this.BackColor);

			for(int i=0; i<this.xf; i++)
				for(int j=0; j<this.yf; j++)
					this.fields[i, j].render(this.m_backBuffer, i * fieldWidth,
					                         j * fieldHeight);
		}

		/* -------------------
		 * PUBLIC METHODS
		 * -------------------
		 */

		/* Creates a new map
		 * @param xf number of fields in each row
		 * @param yf number of fields in each column
		 * @param level garble steps
		 */
		public void newGame(int xf, int yf, int level)
		{
			// Ignored while sliding, because the timer would still store the tile at newi/newj of
			// the old grid.
			if(this.sliding == true)
				return;
				
			this.xf = xf;
			this.yf = yf;
			this.level = level;
			// initFields must come first. initNewSize sizes and skins the new fields, and redraw
			// needs both.
			this.initFields();
			this.initNewSize();
			this.redraw();
			this.Invalidate();
		}

		/* Enables / disables SFXs
		 * @param enable enables the sounds if true, otherwise disables them
		 */
		public void enableSounds(bool enable)
		{
			this.sounds = enable;
		}
		
		/* -------------------
		 * PRIVATE METHODS
		 * -------------------
		 */

		/* UI methods */
		private void slideField(Field field, Directions dir)
		{
			this.sliding = true;
			this.c = 0;
			this.direction = dir;
			this.shiftedField = field;
			// One tenth of the smaller field side per tick, at least 1 px. With 60 px fields the
			// tile moves 6 px every 20 ms.
			this.offset = Math.Max(Math.Min(this.fieldWidth, this.fieldHeight) / 10, 1);

			// The timer is created once and reused by every slide.
			if(t == null)
			{
				t = new System.Windows.Forms.Timer();
				t.Interval = 20;
				t.Tick += new EventHandler(this.t_Tick);
			}
			
			t.Enabled = true;

			if(this.sounds)
				SFXPlayer.PlaySFX("slide.wav");
		}
		
		/* -------------------
		 * TIMER METHOD
		 * -------------------
		 */

		private void t_Tick(object sender, System.EventArgs e)
		{
			// c is tested before it grows, so the last animated frame reaches one offset past the
			// cell. With 60 px fields c runs 6, 12, ..., 66, which is 11 frames, and the 12th tick
			// ends the slide.
			if((this.direction == Directions.North || direction == Directions.South) &&
			   this.c > this.fieldHeight ||
			   (this.direction == Directions.East || direction == Directions.West) &&
			   this.c > this.fieldWidth)
			{
				// stop animation
				t.Enabled = false;
				// draw shifted field to new place
				this.fields[this.newi, this.newj] = new Field(this.shiftedField);
				// Cleared only after the tile is back in the grid, so input never acts on the
				// two-gap state.
				this.sliding = false;

				// redraw and invalidate this area
				this.redraw();
				// The area reaches one offset above and to the left of the target cell. It is
				// clamped at 0 so it never starts outside the control.
				this.Invalidate( new System.Drawing.Rectangle(Math.Max(this.newi * this.fieldWidth - this.offset, 0),
					Math.Max(this.newj * this.fieldHeight - this.offset, 0),
					this.fieldWidth + this.offset, this.fieldHeight + this.offset));

				// do we have a procedding?
				if(this.isDone() && this.sounds)
					SFXPlayer.PlaySFX("applause.wav");

				// exit event-handler
				return;
			}

			// move shifted field a little bit towards the new place
			this.c += this.offset;
			int xd = 0, yd = 0;

			switch(this.direction)
			{
				case Directions.North:
					yd = -c;
				break;
				case Directions.South:
					yd = c;
				break;
				case Directions.East:
					xd = c;
				break;
				case Directions.West:
					xd = -c;
				break;
			}

			// redraw all fields
			this.redraw();
			// draw shifted field over the fields
			this.shiftedField.render(this.m_backBuffer,
			                         this.oldi * this.fieldWidth + xd,
			                         this.oldj * this.fieldHeight + yd);

			// calculcate areas to redraw
			System.Drawing.Rectangle rect;

			// The same column means a vertical move. The area covers both cells the tile crosses.
			if(this.oldi == this.newi) // vertical
				rect = new Rectangle(this.oldi * this.fieldWidth,
				                     Math.Min(this.oldj, this.newj) * this.fieldHeight,
				                     this.fieldWidth, 2 * this.fieldHeight);
			else
				rect = new Rectangle(Math.Min(this.oldi, this.newi) * this.fieldWidth,
				                     this.oldj * this.fieldHeight,
				                     2 * this.fieldWidth, this.fieldHeight);

			// redraw
			this.Invalidate(rect);
		}

		/* -------------------
		 * REQUIRED METHODS
		 * -------------------
		 */

		/* Required method by Designer
		 * [no MONO counterpart found]
		 */
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			
			base.Dispose(disposing);
		}
		
		#region Component Designer generated code
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		}
		#endregion
	}
	#endregion
}
