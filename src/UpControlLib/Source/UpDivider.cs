// UpControlLib: the members of the maker's control library that UPConfig calls.
using System.Drawing;
using System.Windows.Forms;

namespace UpControlLib
{
	// A caption and an etched line
	public class UpDivider : Control
	{
		public Color LineColorA { get; set; } = SystemColors.ControlLightLight;
		public Color LineColorB { get; set; } = SystemColors.ControlDarkDark;
		public HorizontalAlignment CaptionAlign { get; set; } = HorizontalAlignment.Left;

		public UpDivider()
		{
			// Repaints the whole control on every resize, so the lines and caption follow the new
			// width.
			SetStyle( ControlStyles.ResizeRedraw, true );
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );

			// Without text the size is zero, and the two segments meet and span the full width.
			Size size = Text.Length>0 ? TextRenderer.MeasureText( Text, Font ) : Size.Empty;
			int x = 0;
			if( CaptionAlign == HorizontalAlignment.Right )
				x = Width - size.Width;
			else if( CaptionAlign == HorizontalAlignment.Center )
				x = ( Width - size.Width ) / 2;
			int y = Height / 2;

			using( Pen penA = new Pen( LineColorA ) )
			using( Pen penB = new Pen( LineColorB ) )
			{
				// A dark line with a light one a pixel below forms the etched look. The left part
				// runs from 0 to x, the right part from the caption's end to Width.
				e.Graphics.DrawLine( penB, 0, y, x, y );
				e.Graphics.DrawLine( penA, 0, y+1, x, y+1 );
				e.Graphics.DrawLine( penB, x + size.Width, y, Width, y );
				e.Graphics.DrawLine( penA, x + size.Width, y+1, Width, y+1 );
			}
			// Centres the caption vertically on the line.
			TextRenderer.DrawText( e.Graphics, Text, Font, new Point( x, y - size.Height/2 ), ForeColor );
		}
	}
}
