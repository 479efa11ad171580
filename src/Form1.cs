/*
 * Hosts the sliding-tile Board in a window with a menu for a new game, sounds, grid size and
 * difficulty. The form keeps the chosen sound flag, grid size and shuffle level in its own fields.
 * Menu handlers change these fields and then start a new game on the board with them, and the
 * menu's popup handler sets the check marks from them. The constructor sets the defaults before it
 * builds the menu and the board, and each resize keeps the board square and centred.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Tilitoli {
	#region Form1
	/* -----------------------------
	 * Mein Anwendungsfenster
	 * -----------------------------
	 */
	public class Form1 : System.Windows.Forms.Form
	{
		// -
		private enum Sizes { x3 = 3, x4 = 4, x5 = 5, x6 = 6 };
		/// <summary>
		/// The numeric values are used directly: each level's value goes to Board.newGame as its
		/// count of shuffle steps.
		/// </summary>
		private enum Levels { Easy = 50, Medium = 100, Hard = 500 };

		// -
		private Board board1;
		private bool sounds;
		/// <summary>
		/// Grid side length; the game is always square, so it is passed as both the row and the
		/// column count.
		/// </summary>
		private int size;
		private int level;

		// -
		private System.ComponentModel.IContainer components;
	
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem newMenuItem;
		private System.Windows.Forms.MenuItem menu;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		private System.Windows.Forms.MenuItem soundsMenuItem;
		private System.Windows.Forms.MenuItem sizeMenuItem;
		private System.Windows.Forms.MenuItem x3MenuItem;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem quitMenuItem;
		private System.Windows.Forms.MenuItem levelMenuItem;
		private System.Windows.Forms.MenuItem easyMenuItem;
		private System.Windows.Forms.MenuItem mediumMenuItem;
		private System.Windows.Forms.MenuItem hardMenuItem;
		private System.Windows.Forms.MenuItem x4MenuItem;
		private System.Windows.Forms.MenuItem x5MenuItem;
		private System.Windows.Forms.MenuItem x6MenuItem;
		
		public Form1()
		{
			//
			// Erforderlich für die Unterstützung des Windows Form-Designers
			//
			this.sounds = true;
			// These defaults must be set before the Board is built, since its constructor takes
			// them.
			this.size = (int)Sizes.x4;
			this.level = (int)Levels.Medium;
			InitializeComponent();

			// With the defaults this is a 4×4 board. Once Board's constructor has finished,
			// setting its Size reaches Board.OnResize, which gives fields 240 / 4 = 60 px each.
			this.board1 = new Board(this.sounds, this.size, this.size, this.level);
			this.board1.Name = "board1";
			this.board1.Location = new System.Drawing.Point(0,0);
			this.board1.Size = new System.Drawing.Size(240,240);
			this.board1.BackColor = Color.Transparent;
			this.board1.TabIndex = 0;
			this.SuspendLayout();
			this.Controls.Add(this.board1);
			this.ResumeLayout(false);
		}

		/* A neuen Bildschirm resize eseménykódja,
		 * a Board objektumot is átméretezi
		 */
		protected override void OnResize(EventArgs e)
		{
			// InitializeComponent sets ClientSize, which can raise this handler before board1
			// exists at the end of the constructor.
			if(this.board1 != null)
			{
				// The board is kept square and centred in the client area (below the menu bar),
				// and the smaller side wins. An empty client area still gives 1 px, since Board
				// can't draw at zero size. Each size change reaches Board.OnResize, which rebuilds
				// its buffer and field size.
				int side = Math.Max(Math.Min(this.ClientSize.Width, this.ClientSize.Height), 1);
				this.SuspendLayout();
				// Worked example with the designer's client size 240×268: side = 240, so the board
				// sits at (0, 14).
				this.board1.Location = new System.Drawing.Point((this.ClientSize.Width - side)/2,(this.ClientSize.Height - side)/2);
				this.board1.Size = new System.Drawing.Size(side,side);
				this.ResumeLayout(false);
			}
			
			base.OnResize(e);
		}

		/* Menu popup event handler */
		private void menu_Popup(object sender, System.EventArgs e)
		{
			// The check marks are rebuilt from the fields each time the menu opens, instead of
			// being kept in step on every click. A level or size that matches no case leaves its
			// group unchecked.
			this.soundsMenuItem.Checked = this.sounds;
			this.easyMenuItem.Checked = false;
			this.mediumMenuItem.Checked = false;
			this.hardMenuItem.Checked = false;

			switch(this.level)
			{
				case (int)Levels.Easy:
					this.easyMenuItem.Checked = true;
				break;
				case (int)Levels.Medium:
					this.mediumMenuItem.Checked = true;
				break;
				case (int)Levels.Hard:
					this.hardMenuItem.Checked = true;
				break;
			}

			this.x3MenuItem.Checked = false;
			this.x4MenuItem.Checked = false;
			this.x5MenuItem.Checked = false;
			this.x6MenuItem.Checked = false;

			switch(this.size)
			{
				case (int)Sizes.x3:
					this.x3MenuItem.Checked = true;
				break;
				case (int)Sizes.x4:
					this.x4MenuItem.Checked = true;
				break;
				case (int)Sizes.x5:
					this.x5MenuItem.Checked = true;
				break;
				case (int)Sizes.x6:
					this.x6MenuItem.Checked = true;
				break;
			}
		}

		/* New menuitem event handler */
		private void newMenuItem_Click(object sender, System.EventArgs e)
		{
			// Board.newGame returns without change while a tile is still sliding.
			board1.newGame(this.size, this.size, this.level);
		}

		/* Quit menuitem event handler */
		private void quitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Dispose(true);
		}

		/* About menuitem event handler */
		private void aboutMenuItem_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Tilitoli\nby valvario\nhttp://valvario.example", "About Tilitoli");
		}

		/* Sounds menuitem event handler */
		private void soundsMenuItem_Click(object sender, System.EventArgs e)
		{
			this.sounds = !this.sounds;
			// The flag lives in both the form and the board, so both are updated together; the
			// form's copy drives the menu check mark.
			this.board1.enableSounds(this.sounds);
		}

		/* Hard level menuitem event handler */
		private void hardMenuItem_Click(object sender, System.EventArgs e)
		{
			// The level is stored first so that the popup check marks and later New games use it.
			this.level = (int)Levels.Hard;
			board1.newGame(this.size, this.size, this.level);
		}

		/* Medium level menuitem event handler */
		private void mediumMenuItem_Click(object sender, System.EventArgs e)
		{
			this.level = (int)Levels.Medium;
			board1.newGame(this.size, this.size, this.level);
		}

		/* Easy level menuitem event handler */
		private void easyMenuItem_Click(object sender, System.EventArgs e)
		{
			this.level = (int)Levels.Easy;
			this.board1.newGame(this.size, this.size, this.level);
		}

		/* 3x3 menuitem event handler */
		private void x3MenuItem_Click(object sender, System.EventArgs e)
		{
			// Changing the size also starts a new, freshly shuffled game at that size.
			this.size = (int)Sizes.x3;
			this.board1.newGame(this.size, this.size, this.level);
		}

		/* 4x4 menuitem event handler */
		private void x4MenuItem_Click(object sender, System.EventArgs e)
		{
			this.size = (int)Sizes.x4;
			this.board1.newGame(this.size, this.size, this.level);
		}

		/* 5x5 menuitem event handler */
		private void x5MenuItem_Click(object sender, System.EventArgs e)
		{
			this.size = (int)Sizes.x5;
			this.board1.newGame(this.size, this.size, this.level);
		}

		/* 6x6 menuitem event handler */
		private void x6MenuItem_Click(object sender, System.EventArgs e)
		{
			this.size = (int)Sizes.x6;
			this.board1.newGame(this.size, this.size, this.level);
		}

		/* Required method by Designer
		 * [no MONO counterpart found]
		 */
		protected override void Dispose(bool disposing)
		{
			// components holds designer-created parts; it is released only on explicit disposal.
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.newMenuItem = new System.Windows.Forms.MenuItem();
			this.menu = new System.Windows.Forms.MenuItem();
			this.soundsMenuItem = new System.Windows.Forms.MenuItem();
			this.sizeMenuItem = new System.Windows.Forms.MenuItem();
			this.x3MenuItem = new System.Windows.Forms.MenuItem();
			this.x4MenuItem = new System.Windows.Forms.MenuItem();
			this.x5MenuItem = new System.Windows.Forms.MenuItem();
			this.x6MenuItem = new System.Windows.Forms.MenuItem();
			this.levelMenuItem = new System.Windows.Forms.MenuItem();
			this.easyMenuItem = new System.Windows.Forms.MenuItem();
			this.mediumMenuItem = new System.Windows.Forms.MenuItem();
			this.hardMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.quitMenuItem = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.newMenuItem);
			this.mainMenu1.MenuItems.Add(this.menu);
			// 
			// newMenuItem
			// 
			this.newMenuItem.Text = "New";
			this.newMenuItem.Click += new System.EventHandler(this.newMenuItem_Click);
			// 
			// menu
			// 
			this.menu.MenuItems.Add(this.soundsMenuItem);
			this.menu.MenuItems.Add(this.sizeMenuItem);
			this.menu.MenuItems.Add(this.levelMenuItem);
			this.menu.MenuItems.Add(this.menuItem8);
			this.menu.MenuItems.Add(this.aboutMenuItem);
			this.menu.MenuItems.Add(this.quitMenuItem);
			this.menu.Text = "Menu";
			this.menu.Popup += new System.EventHandler(this.menu_Popup);
			// 
			// soundsMenuItem
			// 
			this.soundsMenuItem.Text = "Sounds";
			this.soundsMenuItem.Click += new System.EventHandler(this.soundsMenuItem_Click);
			// 
			// sizeMenuItem
			// 
			this.sizeMenuItem.MenuItems.Add(this.x3MenuItem);
			this.sizeMenuItem.MenuItems.Add(this.x4MenuItem);
			this.sizeMenuItem.MenuItems.Add(this.x5MenuItem);
			this.sizeMenuItem.MenuItems.Add(this.x6MenuItem);
			this.sizeMenuItem.Text = "Size";
			// 
			// x3MenuItem
			// 
			this.x3MenuItem.Text = "3×3";
			this.x3MenuItem.Click += new System.EventHandler(this.x3MenuItem_Click);
			// 
			// x4MenuItem
			// 
			this.x4MenuItem.Text = "4×4";
			this.x4MenuItem.Click += new System.EventHandler(this.x4MenuItem_Click);
			// 
			// x5MenuItem
			// 
			this.x5MenuItem.Text = "5×5";
			this.x5MenuItem.Click += new System.EventHandler(this.x5MenuItem_Click);
			// 
			// x6MenuItem
			// 
			this.x6MenuItem.Text = "6×6";
			this.x6MenuItem.Click += new System.EventHandler(this.x6MenuItem_Click);
			// 
			// levelMenuItem
			// 
			this.levelMenuItem.MenuItems.Add(this.easyMenuItem);
			this.levelMenuItem.MenuItems.Add(this.mediumMenuItem);
			this.levelMenuItem.MenuItems.Add(this.hardMenuItem);
			this.levelMenuItem.Text = "Level";
			// 
			// easyMenuItem
			// 
			this.easyMenuItem.Text = "Easy";
			this.easyMenuItem.Click += new System.EventHandler(this.easyMenuItem_Click);
			// 
			// mediumMenuItem
			// 
			this.mediumMenuItem.Text = "Medium";
			this.mediumMenuItem.Click += new System.EventHandler(this.mediumMenuItem_Click);
			// 
			// hardMenuItem
			// 
			this.hardMenuItem.Text = "Hard";
			this.hardMenuItem.Click += new System.EventHandler(this.hardMenuItem_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "-";
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Text = "About";
			this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
			// 
			// quitMenuItem
			// 
			this.quitMenuItem.Text = "Quit";
			this.quitMenuItem.Click += new System.EventHandler(this.quitMenuItem_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Tilitoli";
			this.ResumeLayout(false);
		}
		#endregion
	}
	#endregion
}
