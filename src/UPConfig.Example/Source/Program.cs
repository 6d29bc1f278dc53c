/*
 * Runs the example. Config.CheckUpdates first asks about standard pens that have changed, and when
 * it returns false the program ends. Otherwise the pen editor opens, and after OK the chosen pen
 * is written to the console.
 */
using System;
using System.Windows.Forms;

namespace UPConfig.Example
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			if( !Config.CheckUpdates( typeof( PenConfig ), "The standard pen \"{1}\" has changed.{0}Replace yours with it?" ) )
				return;

			using( FormPenConfig form = new FormPenConfig() )
			{
				if( form.ShowDialog() == DialogResult.OK && form.CurConfig != null )
				{
					PenConfig pen = form.CurConfig as PenConfig;
					Console.WriteLine( "{0}: width {1}, {2}", pen.Name, pen.Width, pen.Comment );
				}
			}
		}
	}
}
