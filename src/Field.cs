using System;
using System.Drawing;

namespace Tilitoli
{
	#region Field

	/* -------------------
	 * FIELD CLASS
	 * -------------------
	 */

	/// <summary>
	/// One tile of the board, or the gap. It is no control: Board draws it into its back buffer
	/// with render. Equals stays reference identity, which is how Board finds emptyField.
	/// </summary>
	public class Field
	{
		// -- PUBLIC MEMBERS --
		/// <summary>Position of the tile in the solved order, counted from 0.</summary>
		public int Value { get; set; }
		public string Text { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public Color BackColor { get; set; }
		public Image Image { get; set; }

		// -- CONSTRUCTORS --
		/* Default constructor */
		public Field()
		{
		}

		/* Copy constructor
		 * @param field the field whose values are copied
		 */
		public Field(Field field)
		{
			this.Value = field.Value;
			this.Text = field.Text;
			this.Width = field.Width;
			this.Height = field.Height;
			this.BackColor = field.BackColor;
			this.Image = field.Image;
		}

		/* -------------------
		 * DRAWING METHODS
		 * -------------------
		 */

		/* Draws the field: its back color, its image and its text centred on top
		 * @param g where to draw
		 * @param x left edge of the field
		 * @param y top edge of the field
		 */
		public void render(Graphics g, int x, int y)
		{
			// Transparent is left undrawn, so the gap shows the board's background.
			if(this.BackColor != Color.Transparent)
				using(SolidBrush brush = new SolidBrush(this.BackColor))
					g.FillRectangle(brush, x, y, this.Width, this.Height);

			if(this.Image != null)
				g.DrawImage(this.Image, x, y, this.Width, this.Height);

			// The font grows with the field: a third of its height, so "36" fits a 40 px field.
			using(Font font = new Font(FontFamily.GenericSansSerif, Math.Max(this.Height / 3, 1), FontStyle.Bold, GraphicsUnit.Pixel))
			using(StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				g.DrawString(this.Text, font, Brushes.Black, new RectangleF(x, y, this.Width, this.Height), format);
			}
		}
	}
	#endregion
}
