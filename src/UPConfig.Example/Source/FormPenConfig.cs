/*
 * A pen configuration editor built on FormConfig. The constructor places a width box, a comment
 * box and a colour button into the pCfg panel, and each edit in them sets Modified. The
 * OnTagToDialog override copies the PenConfig held in a list item's Tag into those controls, and
 * OnTagFromDialog copies them back. _shown records which item the controls currently hold.
 * ConfigType names the Config subclass being edited. LastConfigName is kept in a static field, so
 * it lives on from one form instance to the next within the process.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UPConfig.Example
{
	// The editor of pens, in the panel pCfg
	public class FormPenConfig : FormConfig
	{
		/// <summary>
		/// Static, so every FormPenConfig in the process shares it; FormTests clears it by
		/// reflection before each test.
		/// </summary>
		private static string _lastConfigName = string.Empty;

		private NumericUpDown nudWidth = new NumericUpDown();
		private TextBox tbComment = new TextBox();
		private Button pbColor = new Button();
		private ColorDialog colorDialog = new ColorDialog();

		// The item that the editor shows
		private ListViewItem _shown;

		public FormPenConfig()
		{
			nudWidth.Name = "nudWidth";
			nudWidth.Maximum = 100;
			nudWidth.ValueChanged += delegate { Modified = true; };
			// Rows sit 30 pixels apart: 8, 38 and 68.
			AddField( "Width", nudWidth, 8 );

			tbComment.Name = "tbComment";
			tbComment.Width = 160;
			tbComment.TextChanged += delegate { Modified = true; };
			AddField( "Comment", tbComment, 38 );

			pbColor.Name = "pbColor";
			pbColor.Text = "Back colour";
			pbColor.Click += new EventHandler( pbColor_Click );
			AddField( string.Empty, pbColor, 68 );
		}

		// Puts a control with its label into the editor
		private void AddField( string text, Control control, int y )
		{
			Label label = new Label();
			label.Text = text;
			// Each label starts at x 6 and sits 2 pixels below its control's top; each control
			// starts at x 110.
			label.Location = new Point( 6, y + 2 );
			control.Location = new Point( 110, y );
			pCfg.Controls.Add( label );
			pCfg.Controls.Add( control );
		}

		protected override Type ConfigType
		{
			get { return typeof( PenConfig ); }
		}

		protected override string LastConfigName
		{
			get { return _lastConfigName; }
			set { _lastConfigName = value; }
		}

		protected override void OnTagToDialog( ListViewItem li )
		{
			// Remembered so that OnTagFromDialog can tell whether an item's values are the ones in
			// the controls.
			_shown = li;
			PenConfig cfg = li.Tag as PenConfig;
			nudWidth.Value = cfg.Width;
			tbComment.Text = cfg.Comment;
			// The colour is stored as an ARGB int, and FromArgb and ToArgb convert it both ways.
			pbColor.BackColor = Color.FromArgb( cfg.BackColor );
		}

		// Only the configuration that the editor shows takes its values
		protected override void OnTagFromDialog( ListViewItem li )
		{
			// A reference comparison: any other item keeps its stored values untouched.
			if( li != _shown )
				return;
			PenConfig cfg = li.Tag as PenConfig;
			cfg.Width = (int)nudWidth.Value;
			cfg.Comment = tbComment.Text;
			cfg.BackColor = pbColor.BackColor.ToArgb();
		}

		private void pbColor_Click( object sender, EventArgs e )
		{
			colorDialog.Color = pbColor.BackColor;
			// The custom colour slots are set again on every click, before the dialog opens;
			// ColorDialog reads these ints in BGR order.
			colorDialog.CustomColors = getCustomColorsBGR();
			// On Cancel the colour and Modified stay as they were.
			if( colorDialog.ShowDialog( this ) == DialogResult.OK )
			{
				pbColor.BackColor = colorDialog.Color;
				Modified = true;
			}
		}
	}
}
