using System;
using System.Windows.Forms;

namespace Tilitoli
{
	/* Entry point: opens the main window */
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
